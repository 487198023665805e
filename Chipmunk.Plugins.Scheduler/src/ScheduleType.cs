/*
 * Kinds of schedule, each drawn in its own colour by the learn dialog.
 */
using System;

namespace Chipmunk.Plugins.Scheduler
{
    [Serializable()]
    public enum ScheduleType
    {
        ONETIME,
        INTERVAL,
        DAILY,
        WEEKLY,
        MONTHLY
    }
}
