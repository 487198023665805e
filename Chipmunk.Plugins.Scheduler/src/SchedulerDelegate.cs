/*
 * Callback shape for scheduler events, carrying the event kind and schedule name.
 */
namespace Chipmunk.Plugins.Scheduler
{
    internal delegate void SchedulerEventDelegate(SchedulerEventType type, string scheduleName);
}
