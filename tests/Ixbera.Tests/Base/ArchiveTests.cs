using System;
using System.IO;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class ArchiveTests
	{
		/// <summary>
		/// A managed entity with the persistence methods in the form the program's entities use.
		/// </summary>
		public sealed class Record : Entity
		{
			public IPropertyString TextProperty { get; }
			public IPropertyReal NumberProperty { get; }

			[EntityConstruction]
			public static void Create(IEntityConstructionContext context, out IEntity entity)
			{
				entity = context.EntityType == typeof(Record) ? new Record(context.EntityId) : null;
			}

			[EntityDeserialization]
			public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
			{
				var record = (Record)entity;
				context.Deserialize(record.TextProperty);
				context.Deserialize(record.NumberProperty);
			}

			[EntitySerialization]
			public static void Serialize(IEntitySerializationContext context, IEntity entity)
			{
				var record = (Record)entity;
				context.Serialize(record.TextProperty);
				context.Serialize(record.NumberProperty);
			}

			public Record(UniqueId id) : base(id)
			{
				AddFeature(TextProperty = new PropertyString { Caption = "Text" });
				AddFeature(NumberProperty = new PropertyReal { Caption = "Number" });
			}
		}

		private sealed class ManualClock : ICoroutineClock
		{
			public event CoroutineClockTickHandler Tick;
			public TimeSpan Interval => TimeSpan.FromMilliseconds(1);
		}

		static ArchiveTests()
		{
			TypeDatabase.LoadAssembly(typeof(ArchiveTests).Assembly);
		}

		private static string WriteRecord(Record record, string password)
		{
			var path = Path.GetTempFileName();
			using (var writer = Archive.Write("Test", "Author", "Title", "Description", Timestamp.Now, null, new IEntity[] { record }))
				writer.WriteToFile(path, password, true);
			return path;
		}

		private static TaskResult Read(IArchiveReader reader, string path, string password)
		{
			var task = reader.ReadFromFile(new ManualClock(), path, password);
			task.Execute();
			task.Await();
			return task.Result;
		}

		[Fact]
		public void EncryptedRecordReadsBackWithItsPasswordOnly()
		{
			var written = new Record(UniqueId.CreateFromPRNG()) { Name = "First" };
			written.TextProperty.Value = "casting";
			written.NumberProperty.Value = 2.5;
			var path = WriteRecord(written, "secret");

			using (var reader = Archive.Read())
			{
				Assert.Equal(TaskResult.Success, Read(reader, path, "secret"));
				Assert.True(reader.Manifest.Encryption);
				Assert.True(reader.Content.TryFind(written.Id, out IEntity entity));
				var read = Assert.IsType<Record>(entity);
				Assert.NotSame(written, read);
				Assert.Equal("First", read.Name);
				Assert.Equal("casting", read.TextProperty.Value);
				Assert.Equal(2.5, read.NumberProperty.Value);
			}

			using (var reader = Archive.Read())
			{
				Assert.Equal(TaskResult.Failure, Read(reader, path, "wrong"));
				Assert.False(reader.Content.TryFind(written.Id, out IEntity _));
			}
			File.Delete(path);
		}

		[Fact]
		public void JsonExportHoldsTheRecordValues()
		{
			var record = new Record(UniqueId.CreateFromPRNG()) { Name = "First" };
			record.TextProperty.Value = "casting";
			record.NumberProperty.Value = 2.5;
			var path = Path.GetTempFileName();
			using (var writer = Archive.Write("JSON", "Author", "Title", "Description", Timestamp.Now, null, new IEntity[] { record }))
				writer.WriteToFileJson(path);

			var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path));
			Assert.Equal(typeof(Record).FullName, (string)json["First"]["TypeName"]);
			Assert.Contains("casting", json["First"].ToString());
			Assert.Contains("2.5", json["First"].ToString());
			File.Delete(path);
		}

		[Fact]
		public void ChangedPayloadFailsTheChecksum()
		{
			var path = WriteRecord(new Record(UniqueId.CreateFromPRNG()), null);
			var bytes = File.ReadAllBytes(path);
			bytes[bytes.Length - 1] ^= 0xFF;
			File.WriteAllBytes(path, bytes);

			using (var reader = Archive.Read())
			{
				Assert.True(reader.ProbeFile(path));
				Assert.Equal(TaskResult.Failure, Read(reader, path, null));
			}
			File.Delete(path);
		}
	}
}
