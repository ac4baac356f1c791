using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Ixbera.Base;
using Ixbera.Base.Quality;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class UnitTestBrowserTests
	{
		private sealed class Capture : ILogWriter
		{
			public List<LogRecord> Records { get; } = new List<LogRecord>();

			public void Write(LogRecord record)
			{
				// The lock keeps concurrent Write calls from corrupting the list.
				lock (Records)
					Records.Add(record);
			}
		}

		[Fact]
		public void RunsTheBuiltInUnitTestsAndTheyPass()
		{
			var assembly = typeof(UnitTestBrowser).Assembly;
			// A UnitTestAttribute may list several tags separated by commas, so they are split and
			// deduplicated before Run is given them.
			var tags = assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
				.Select(m => m.GetCustomAttribute<UnitTestAttribute>()?.Tags)
				.Where(t => t != null)
				.SelectMany(t => t.Split(','))
				.Distinct()
				.ToArray();

			var capture = new Capture();
			Log.RegisterWriter(capture);
			// The writer comes off in finally, so a throwing run leaves it on no log.
			try
			{
				new UnitTestBrowser(assembly).Run(tags);
			}
			finally
			{
				Log.UnregisterWriter(capture);
			}

			// Only records naming a unit test count; each must be a Report.
			var results = capture.Records.Where(r => r.Content.Contains("Unit Test ")).ToList();
			Assert.True(results.Count > 50);
			Assert.All(results, r => Assert.True(r.Category == LogCategory.Report, r.Content));
		}
	}
}
