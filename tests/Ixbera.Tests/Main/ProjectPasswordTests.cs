using System;
using System.IO;

using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Binding;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class ProjectPasswordTests
	{
		/// <summary>
		/// A project saved with a password is opened as the File menu's Open does (interactively, no
		/// feature asked), with a wrong password: the read fails, the failure is shown and, once it
		/// is closed, the "Reading archive data..." status dialog closes as well.
		/// </summary>
		[Fact]
		public void OpeningWithAWrongPasswordLeavesNoStatusDialog()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			try
			{
				Screen.Start((application, screen) =>
				{
					var manager = application.ProjectManager;
					screen.NewProject();
					manager.CurrentData.Info.Password = "gating";
					screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = path;
					manager.CurrentData.FileMenu.SaveCommand.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);
					var closed = manager.BeginClose(false);
					screen.Step(() => closed.Status == TaskStatus.Terminated);

					var opened = manager.BeginOpen(path, null, true);
					var password = screen.Until<DialogPassword>();
					password.Password = "feeding";
					password.ButtonBar.LeftButtonCommand.Execute();
					// The View updates the reading task's progress dialog while it is shown.
					screen.Step(() => { (screen.Dialogs.Peek() as DialogTask)?.Update(); return screen.Dialogs.Peek() is DialogFailure; });
					var failure = (DialogFailure)screen.Dialogs.Peek();
					Assert.Equal("Reading operation was unsuccessful.", failure.MessageProperty.Value);
					failure.ButtonBar.CenterButtonCommand.Execute();
					screen.Step(() => opened.Status == TaskStatus.Terminated);

					Assert.Null(manager.CurrentData);
					Assert.Null(screen.Dialogs.Peek());
				});
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
