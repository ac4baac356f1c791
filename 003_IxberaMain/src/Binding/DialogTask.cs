/*
 * Presents an ITask as a dialog with a read-only progress value and status, plus four commands
 * that forward Execute, Suspend, Resume and Cancel to the task. The dialog learns nothing from the
 * task on its own. Each call to Update copies progress and status across and closes the dialog
 * once the task reports Terminated.
 */
namespace Ixbera.Main.Binding
{
	using System;
	using Ixbera.Base.Async;
	using Ixbera.Base.Binding;
	
	public class DialogTask : Dialog
	{
		private ITask Task
		{
			get;
		}

		public double Progress
		{
			get
			{
				return ProgressProperty.Value;
			}
			private set
			{
				ProgressProperty.Value = value;
			}
		}
		
		public TaskStatus Status
		{
			get
			{
				// The status feature stores the enum as a ulong, so each read and write casts
				// between the two.
				return (TaskStatus)StatusProperty.Value;
			}
			private set
			{
				StatusProperty.Value = (ulong)value;
			}
		}
		
		public Command ExecuteCommand
		{
			get;
		}
		
		public Command SuspendCommand
		{
			get;
		}
		
		public Command ResumeCommand
		{
			get;
		}
		
		public Command CancelCommand
		{
			get;
		}
		
		public PropertyReal ProgressProperty
		{
			get;
		}
		
		public PropertyEnumeration StatusProperty
		{
			get;
		}

		/// <exception cref="ArgumentNullException"/>
		public DialogTask(ITask task) : base(null)
		{
			this.Task = task ?? throw new ArgumentNullException(nameof(task));
			// The base is built with no name, so the task's name is filled in afterwards.
			Name = task.Name;
			PropertyReal pgr;
			AddFeature(pgr = new PropertyReal() { Caption = "Progress", Value = 0.0d, Editable = false });
			ProgressProperty = pgr;
			PropertyEnumeration sts;
			AddFeature(sts = new PropertyEnumeration() { Caption = "Status", Type = typeof(TaskStatus), Value = 0UL, Editable = false });
			StatusProperty = sts;
			Command tsk;
			AddFeature(tsk = new Command() { Caption = "Execute", Action = Execute, Glyph = GlyphType.TaskExecute });
			ExecuteCommand = tsk;
			AddFeature(tsk = new Command() { Caption = "Suspend", Action = Suspend, Glyph = GlyphType.TaskSuspend });
			SuspendCommand = tsk;
			AddFeature(tsk = new Command() { Caption = "Resume", Action = Resume, Glyph = GlyphType.TaskResume });
			ResumeCommand = tsk;
			AddFeature(tsk = new Command() { Caption = "Cancel", Action = Cancel, Glyph = GlyphType.TaskCancel });
			CancelCommand = tsk;
		}

		public void Update()
		{
			Progress = Task?.Progress ?? 0.0d;
			Status = Task?.Status ?? TaskStatus.Pending;
			// Close happens inside Update, so a task that has ended dismisses its dialog only at
			// the next Update call.
			if (Status == TaskStatus.Terminated)
				Close();
		}
		
		public void Execute()
		{
			Task.Execute();
		}
		
		public void Suspend()
		{
			Task.Suspend();
		}
		
		public void Resume()
		{
			Task.Resume();
		}
		
		public void Cancel()
		{
			Task.Cancel();
		}
	}
}
