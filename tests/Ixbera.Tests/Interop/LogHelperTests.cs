using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Protection;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class LogHelperTests : IClassFixture<NativeStandIns>
	{
		private sealed class RecordList : List<LogRecord>, ILogWriter
		{
			public void Write(LogRecord record) => Add(record);
		}

		[Fact]
		public void PipeDeliversNativeMessage()
		{
			var records = new RecordList();
			Log.RegisterWriter(records);
			// The writer goes in before the pipes and comes out only after them, so every
			// forwarded native message has somewhere to go.
			LogHelper.InstallPipes();

			// The licence stand-in reports through the warning pipe that it opened no session.
			new LicenseUplink().BeginSession();

			LogHelper.UninstallPipes();
			Log.UnregisterWriter(records);
			Assert.Contains(records, r => r.Category == LogCategory.Warning && r.Content.Contains("no session"));
		}
	}
}
