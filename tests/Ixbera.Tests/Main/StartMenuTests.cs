using Ixbera.Main;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class StartMenuTests
	{
		/// <summary>
		/// The start page's Options button (it asks for no feature) shows the archive manager's
		/// options in the entity dialog.
		/// </summary>
		[Fact]
		public void OptionsShowTheArchiveManagerOptions()
		{
			Screen.Start((application, screen) =>
			{
				Assert.DoesNotContain(nameof(IUserInterface.ShowEntityDialog), screen.Calls);
				((MenuStartApp)application.StartApp).OptionsCommand.Execute();
				Assert.Contains(nameof(IUserInterface.ShowEntityDialog), screen.Calls);
			});
		}
	}
}
