/*
 * Signature of a schedule's trigger handler, which receives the schedule's name.
 */
namespace Chipmunk.Plugins.Scheduler
{
    public delegate void Invoke(string scheduleName);
}
