using System;
using System.IO;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Engine;
using Ixbera.Interop.Geometry;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Design.Extension;
using Ixbera.Main.Modeling.Primitives;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// A project is created, saved and opened again through the archive manager, as the File menus
	/// drive it (their commands ask for no feature, so no licence session is needed); opening runs
	/// quietly, as batch processing does, so no confirmation dialog waits for an answer.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class ProjectArchiveTests
	{
		[Fact]
		public void ProjectIsSavedAndOpenedAgainWithItsContent()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			try
			{
				Screen.Start((application, screen) =>
				{
					var manager = application.ProjectManager;
					var project = screen.NewProject();
					project.Info.Title = "Pump housing";
					project.Annotations.Add();
					project.Data.Annotations.Cast<Annotation>().Single().Comment = "Gate here";
					// A cube not built yet: its shape is still empty.
					project.ModelingMenu.Cube();
					// Saving captures the thumbnail from the primary view.
					Assert.True(project.Info.AutoCapture);

					// The File menu's Save asks for the path on the first save.
					screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = path;
					project.FileMenu.SaveCommand.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);
					Assert.True(new FileInfo(path).Length > 0);

					var opened = manager.BeginOpen(path, null, false);
					screen.Step(() => opened.Status == TaskStatus.Terminated);
					Assert.Equal(TaskResult.Success, opened.Result);

					var reopened = manager.CurrentData;
					Assert.NotSame(project, reopened);
					Assert.True(project.Destroyed);
					Assert.Equal("Pump housing", reopened.Info.Title);
					Assert.Equal(ProjectInfo.ThumbnailSize, reopened.Info.Thumbnail.Resolution);
					Assert.Equal(path, reopened.Info.Filepath);
					Assert.Equal("Gate here", reopened.Data.Annotations.Cast<Annotation>().Single().Comment);
					Assert.Equal("Casting", reopened.Data.DefaultCastingDomain.Name);
					Assert.Equal("Cube 1", Assert.IsType<Cube>(reopened.Data.Models.Cast<object>().Single()).Name);

					// A damaged file opens nothing.
					File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
					var failed = manager.BeginOpen(path, null, false);
					screen.Step(() => failed.Status == TaskStatus.Terminated);
					Assert.Equal(TaskResult.Failure, failed.Result);
					Assert.Null(manager.CurrentData);

					// An asset catalog archive, as the assets panel saves it, holds no project:
					// opening it as the File menu does shows the format failure.
					var catalog = new CatalogUserComponents();
					catalog.Initialize(new EntityList());
					var info = new ArchiveFileInfo(null, path, null);
					info.Initialize(new EntityList());
					var saved = AssetFileHelper.BeginSave(catalog, info, false);
					screen.Step(() => saved.Status == TaskStatus.Terminated);
					var asset = manager.BeginOpen(path, null, true);
					screen.Step(() => { (screen.Dialogs.Peek() as DialogTask)?.Update(); return asset.Status == TaskStatus.Terminated || screen.Dialogs.Peek() is DialogFailure; });
					var failure = Assert.IsType<DialogFailure>(screen.Dialogs.Peek());
					Assert.Equal("The format of the specified archive is invalid for this operation.", failure.MessageProperty.Value);
					failure.ButtonBar.CenterButtonCommand.Execute();
					screen.Step(() => asset.Status == TaskStatus.Terminated);
					Assert.Equal(TaskResult.Failure, asset.Result);
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Importing a project while another is open closes the open one first, as opening does.
		/// </summary>
		[Fact]
		public void ImportingAProjectClosesTheOpenOne()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			try
			{
				Screen.Start((application, screen) =>
				{
					var manager = application.ProjectManager;
					var project = screen.NewProject();
					screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = path;
					project.FileMenu.SaveCommand.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);

					var imported = manager.BeginImport(path, null, false);
					screen.Step(() => imported.Status == TaskStatus.Terminated);
					Assert.Equal(TaskResult.Success, imported.Result);
					Assert.NotSame(project, manager.CurrentData);
					Assert.True(project.Destroyed);
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Exporting to JSON and saving as a template write their own files only: a save after each
		/// still writes the project file and leaves the export and the template as they are.
		/// </summary>
		[Fact]
		public void SavingAfterAJsonExportOrATemplateWritesTheProjectFile()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			var json = Path.ChangeExtension(path, ".json");
			var template = Path.ChangeExtension(path, ".vmt");
			try
			{
				Screen.Start((application, screen) =>
				{
					var project = screen.NewProject();
					void Run(ICommand command, String answer)
					{
						screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = answer;
						command.Execute();
						screen.Step(() => application.Tasks.CurrentTask == null);
					}

					Run(project.FileMenu.SaveCommand, path);
					Run(project.FileMenu.ExportToJsonCommand, json);
					var exported = File.ReadAllText(json);
					Run(project.FileMenu.SaveCommand, null);
					Assert.Equal(path, project.Info.Filepath);
					Assert.Equal(exported, File.ReadAllText(json));

					Run(project.FileMenu.SaveAsTemplateCommand, template);
					var saved = File.ReadAllBytes(template);
					Run(project.FileMenu.SaveCommand, null);
					Assert.Equal(path, project.Info.Filepath);
					Assert.Equal(saved, File.ReadAllBytes(template));
				});
			}
			finally
			{
				File.Delete(path);
				File.Delete(json);
				File.Delete(template);
			}
		}

		/// <summary>
		/// A thumbnail file that is no image closes the reading dialog and reports a failure.
		/// </summary>
		[Fact]
		public void ImportedThumbnailThatIsNoImageReportsAFailure()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			try
			{
				File.WriteAllText(path, "no image");
				Screen.Start((application, screen) =>
				{
					var project = screen.NewProject();
					screen.Answers[nameof(IUserInterface.ShowOpenFileDialog)] = path;
					project.Info.ImportImageCommand.Execute();
					screen.Until<DialogFailure>();
				});
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
