namespace Chipmunk.Plugins.Scheduler
{
    /// <summary>
    /// Identifies the type of a scheduler event.
    /// </summary>
    enum SchedulerEventType
    {
        /// <summary>
        /// A job has been created.
        /// </summary>
        CREATED,
        /// <summary>
        /// A job has been deleted.
        /// </summary>
        DELETED,
        /// <summary>
        /// A job has been invoked.
        /// </summary>
        INVOKED
    }
}
