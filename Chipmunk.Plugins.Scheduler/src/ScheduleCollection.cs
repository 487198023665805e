/*
 * Keeps schedules in insertion order with lookup by name, enforces unique names on Add, and
 * persists to and from XML through the shared Utilities helpers. Scheduler.Schedules is one of
 * these, and Program saves and restores it under the "Schedules" setting.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Scheduler
{
    /// <summary>
    /// XmlInclude lets XmlSerializer recognise the five Schedule subclasses stored in the list.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(OneTimeSchedule))]
    [XmlInclude(typeof(IntervalSchedule))]
    [XmlInclude(typeof(DailySchedule))]
    [XmlInclude(typeof(WeeklySchedule))]
    [XmlInclude(typeof(MonthlySchedule))]
    public class ScheduleCollection : Collection<Schedule>, IXmlPersistable
    {
        public ScheduleCollection() 
            : base()
        {
        }

        public Schedule this[string name]
        {
            get
            {
                // Returns null for an unknown name, so callers must check the result.
                return Find(name);
            }
        }

        /// <summary>
        /// Because of new, the duplicate check runs only for calls typed as ScheduleCollection;
        /// calls through Collection&lt;Schedule&gt; or IList reach the base Add without it.
        /// </summary>
        new public void Add(Schedule schedule)
        {
            if (Contains(schedule.Name))
                throw new SchedulerException("A schedule with the same name already exists");
            Items.Add(schedule);
        }

        public bool Remove(string name)
        {
            // For an unknown name the lookup yields null, base.Remove finds no match, and the
            // result is false.
            return base.Remove(this[name]);
        }

        public bool Contains(string name)
        {
            if (Find(name) != null)
                return true;
            return false;
        }

        private Schedule Find(string name)
        {
            foreach (Schedule schedule in this)
            {
                // Case-sensitive ordinal comparison: "Backup" and "backup" count as different
                // schedules.
                if (schedule.Name == name)
                    return schedule;
            }
            return null;
        }

        public void Sort() 
        { 
            ((List<Schedule>)this.Items).Sort();
        }

        public IXmlPersistable CreateFromXml(XmlElement xmlElement)
        {
            return Utilities.CreateFromXml(xmlElement, this);
        }

        public XmlElement WriteToXml(XmlDocument xmlDocument)
        {
            return Utilities.WriteToXml(xmlDocument, this);
        }
    }
}
