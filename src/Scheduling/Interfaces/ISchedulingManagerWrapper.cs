/*
 * Adds scheduled tasks, reschedules the next run, and commits through SaveChanges.
 */
using Telerik.Sitefinity.Scheduling;

namespace Zalrivel.Sitefinity.Utils.Scheduling.Interfaces
{
    public interface ISchedulingManagerWrapper
    {
        void AddTask(ScheduledTask task);
        void RescheduleNextRun();
        void SaveChanges();
    }
}
