using System;
using Zalrivel.Sitefinity.Utils.Scheduling.Interfaces;
using Telerik.Sitefinity.Scheduling;

namespace Zalrivel.Sitefinity.Utils.Scheduling
{
	/// <summary>
	/// Thin wrapper over the scheduling manager so callers can depend on an interface and be tested
	/// without the platform.
	/// </summary>
	public class SchedulingManagerWrapper : ISchedulingManagerWrapper
	{
		private readonly SchedulingManager _manager;

		public SchedulingManagerWrapper(SchedulingManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			_manager = manager;
		}

		public void AddTask(ScheduledTask task)
		{
			_manager.AddTask(task);
		}

		public void RescheduleNextRun()
		{
			// From the docs - Makes sure that the nearest next run of all tasks is calculated. Should be called only once, when all modification is complete. 
			SchedulingManager.RescheduleNextRun();
		}

		public void SaveChanges()
		{
			_manager.SaveChanges();
		}
	}
}
