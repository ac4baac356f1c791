using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Scripting;
using Ixbera.Base.Scripting.Python;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class ConsoleBackendTests
	{
		private static List<ConsoleBufferItem> Drain(IConsoleBuffer buffer)
		{
			var items = new List<ConsoleBufferItem>();
			for (var item = buffer.Read(); item != null; item = buffer.Read())
				items.Add(item);
			return items;
		}

		[Fact]
		public void StatementOutputLandsInTheBuffer()
		{
			var backend = new ConsoleBackend();
			backend.ExecuteStatement("x = 6 * 7\nprint('answer', x)");

			var items = Drain(backend.Buffer);
			Assert.Contains(items, i => i.Type == ConsoleInfoType.ScriptInput);
			Assert.Contains(items, i => i.Type == ConsoleInfoType.ScriptOutput && i.Text == "answer 42");
			Assert.Equal(42, backend.ExecuteExpression("x", true));
			Assert.Equal(1, backend.History.Count);
		}

		[Fact]
		public void ErrorGivesNullAndATraceback()
		{
			var backend = new ConsoleBackend();

			Assert.Null(backend.ExecuteStatement("1 / 0"));
			Assert.Contains(Drain(backend.Buffer), i => i.Type == ConsoleInfoType.ScriptError && i.Text.Contains("ZeroDivisionError"));
		}

		[Fact]
		public void CompleterListsGlobalNamesAndMembers()
		{
			var backend = new ConsoleBackend();
			backend.LoadObject(new System.Version(1, 2), "version");

			backend.Completer.Update("vers");
			Assert.True(backend.Completer.GlobalScope);
			Assert.Contains("version", backend.Completer.Filter("vers"));

			backend.Completer.Update("version.Ma");
			Assert.False(backend.Completer.GlobalScope);
			Assert.Equal("Ma", backend.Completer.GetInputFragment("version.Ma"));
			Assert.Contains("Major", backend.Completer.Filter("version.Ma"));
			Assert.DoesNotContain("Minor", backend.Completer.Filter("version.Ma"));

			backend.Completer.Update("missing.");
			Assert.Empty(backend.Completer.Filter("missing."));
		}

		[Fact]
		public void ShowLogsForwardsLogRecordsUntilTurnedOff()
		{
			var backend = new ConsoleBackend { ShowLogs = true };
			Log.Warning("first");
			backend.ShowLogs = false;
			Log.Warning("second");

			var items = Drain(backend.Buffer);
			Assert.Contains(items, i => i.Type == ConsoleInfoType.LogWarning && i.Text == "first");
			Assert.DoesNotContain(items, i => i.Text == "second");
		}

		[Fact]
		public void HistoryBrowsesBackAndStopsAtTheEnds()
		{
			var history = new ConsoleHistory();
			history.Append("a");
			history.Append("b");
			history.Append("b");

			Assert.Equal(2, history.Count);
			Assert.Equal("b", history.Browse(-1));
			Assert.Equal("a", history.Browse(-5));
			Assert.Equal(string.Empty, history.Browse(9));
		}
	}
}
