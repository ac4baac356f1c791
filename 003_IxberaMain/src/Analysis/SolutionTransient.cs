/*
 * Keeps a time-ordered series of fields, one per time value, and pages their data between memory
 * and per-step files in a temporary folder. Timesteps stays sorted by Time, and Insert, TryFetch
 * and Interpolate find steps by binary search. TryFetch and Interpolate load a missing field from
 * disk on demand. Each request recenters a window of step indices around the requested time. A
 * background task started in OnInitialize loads steps inside that window and writes out and drops
 * steps outside it. The list and window are shared under the SyncData lock, and field change
 * events mark a step Modified so it is written back before it is unloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// AllocateField and Interpolate handle only IDenseScalarField&lt;double&gt; and throw for any
    /// other TField.
    /// </summary>
    public class SolutionTransient<TField>
        : Entity
        where TField : class, IRegularField
    {
        public string Filepath
        {
            get => FilepathProperty.Value;
            set => FilepathProperty.Value = value;
        }

        public IRegularGridLayout GridLayout { get; }

        /// <summary>
        /// Window holds indices, which shift when Insert adds a step, so Insert rebuilds the window
        /// from this stored time.
        /// </summary>
        private double LastRequestedTime { get; set; }

        private List<Timestep> Timesteps { get; }

        private object SyncData { get; }

        private int WindowSize { get; }

        /// <summary>
        /// Indices into Timesteps, not times, of the steps the background task keeps in memory; at
        /// most WindowSize entries.
        /// </summary>
        private List<int> Window { get; }

        private ITask CacheTask { get; set; }

        /// <summary>
        /// Id names the step's file in the temp folder, a null Field means the data is only on
        /// disk, and Modified means memory differs from the file.
        /// </summary>
        private class Timestep
        {
            public double Time { get; set; }

            public UniqueId Id { get; set; }

            public TField Field { get; set; }

            public bool Modified { get; set; }
        }

        private static string TempFolderName => nameof(SolutionTransient<TField>);

        public IPropertyString FilepathProperty { get; }

        public SolutionTransient()
            : base(UniqueId.CreateFromPRNG())
        {
            LastRequestedTime = 0.0;
            Timesteps = new List<Timestep>();
            SyncData = new object();
            WindowSize = 5;
            Window = new List<int>(WindowSize);

            FilepathProperty = new PropertyString()
            {
                Caption = Text.Format.Caption(nameof(Filepath)),
                Editable = false,
                Value = string.Empty
            };
            AddFeature(FilepathProperty);
        }

        public void New()
        {
        }

        public void Open()
        {
        }

        public void Save()
        {
        }

        public void Close()
        {
        }

        /// <summary>
        /// Succeeds only when a step with exactly this time exists. Example: with steps at 0.0, 1.0
        /// and 2.0, time 1.5 finds index 2, whose time differs, so the result is false.
        /// </summary>
        public bool TryFetch(double time, out TField field)
        {
            lock (SyncData)
            {
                UpdateWindow(time);
                // With no step stored there is nothing to fetch.
                if (Timesteps.Count == 0)
                {
                    field = default(TField);
                    return false;
                }

                var hintIndex = FindInfIndex(time);
                var timestep = Timesteps[hintIndex];

                if (timestep.Time == time)
                {
                    if (timestep.Field == default(TField))
                    {
                        LoadTimestep(timestep);
                    }

                    field = timestep.Field;
                    return true;
                }
                else
                {
                    field = default(TField);
                    return false;
                }
            }
        }
        /// <summary>
        /// The new step is marked Modified, so it is written the first time it is unloaded or
        /// flushed. A time past the last step is appended; otherwise FindSupIndex gives the first
        /// position whose time is not less, so an equal time goes before the existing step.
        /// </summary>
        public void Insert(double time, TField field)
        {
            lock (SyncData)
            {
                if (Timesteps.Count > 0 && time > Timesteps[Timesteps.Count - 1].Time)
                {
                    // Optimization for time-evolution.
                    Timesteps.Add(
                        new Timestep()
                        {
                            Time = time,
                            Id = field.Id,
                            Field = field,
                            Modified = true
                        }
                    );
                }
                else
                {
                    var index = FindSupIndex(time);
                    Timesteps.Insert(index,
                        new Timestep()
                        {
                            Time = time,
                            Id = field.Id,
                            Field = field,
                            Modified = true
                        }
                    );
                }

                field.DataChanged += HandleFieldChanged;
                // Indices after the insertion point moved up by one, so the window is rebuilt.
                UpdateWindow(LastRequestedTime);
            }
        }
        /// <summary>
        /// Blends the two stored steps that bracket time. Example: with steps at 0.0 and 2.0 and
        /// time 0.5, FindInfIndex gives 1, which is stepped back to 0, FindSupIndex gives 1, and
        /// alpha is 0.25. A time outside the stored range puts both indices on the same end step.
        /// </summary>
        public void Interpolate(double time, TField field)
        {
            lock (SyncData)
            {
                UpdateWindow(time);

                var indexInf = FindInfIndex(time);
                if (indexInf > 0 && Timesteps[indexInf].Time > time)
                {
                    indexInf--;
                }
                var indexSup = FindSupIndex(time);

                var timestepInf = Timesteps[indexInf];
                var timestepSup = Timesteps[indexSup];

                if (timestepInf.Field == default(TField))
                {
                    LoadTimestep(timestepInf);
                }
                if (timestepSup.Field == default(TField))
                {
                    LoadTimestep(timestepSup);
                }

                var alpha = Function.InverseLerp(time, timestepInf.Time, timestepSup.Time, clamp: true);

                if (typeof(TField) == typeof(IDenseScalarField<double>))
                {
                    var helper = Application.Instance.DataProvider.CreateRegularFieldHelper();
                    helper.Lerp(
                        field as IDenseScalarField<double>, 
                        timestepInf.Field as IDenseScalarField<double>, 
                        timestepSup.Field as IDenseScalarField<double>,
                        alpha,
                        clamp: true
                    );
                    return;
                }

                throw new Exception($"Unsupported type {typeof(TField)}.");
            }            
        }

        /// <summary>
        /// Writing the empty table also creates the temp folder through GetTempPath.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            CreateTempFolder();

            // Runs until the application stops or the entity is destroyed, paging steps in and out.
            CacheTask = new ParallelTask(nameof(BackgroundUpdateFunction), BackgroundUpdateFunction);
            CacheTask.Execute();
        }
        /// <summary>
        /// The background loop checks CacheTask for null under the same lock, so it stops before
        /// its next step. The whole temp folder is then deleted.
        /// </summary>
        protected override void OnDestroy()
        {
            lock (SyncData)
            {
                CacheTask.Cancel();
                CacheTask = null;
            }

            RemoveTempFolder();

            base.OnDestroy();
        }

        private void CreateTempFolder()
        {
            WriteTableFile();
        }
        private void RemoveTempFolder()
        {
            Directory.Delete(GetTempPath(), true);
        }

        /// <summary>
        /// Lower-bound binary search for the first step whose Time is not less than time. It
        /// returns the last index when every step is earlier, and 0 for an empty list. Example:
        /// times 0, 1, 2 and time 1.5: m=1 is earlier, so inf=2 and the result is 2.
        /// </summary>
        private int FindInfIndex(double time)
        {
            var inf = 0;
            var sup = Timesteps.Count - 1;

            while (inf < sup)
            {
                var m = (sup + inf) >> 1;
                if (Timesteps[m].Time < time)
                {
                    inf = m + 1;
                }
                else
                {
                    sup = m;
                }
            }

            return inf;
        }
        /// <summary>
        /// Gives the first index whose Time is not less than time, capped at the last index, and 0
        /// for an empty list.
        /// </summary>
        private int FindSupIndex(double time)
        {
            var index = FindInfIndex(time);
            if (index >= Timesteps.Count - 1)
            {
                return index;
            }

            if (time <= Timesteps[index].Time)
            {
                return index;
            }

            return index + 1;
        }

        /// <summary>
        /// Fills a freshly allocated field from the step's file and marks the step clean, because
        /// memory now matches the disk.
        /// </summary>
        private void LoadTimestep(Timestep timestep)
        {
            var bytes = File.ReadAllBytes(GetTimestepFilepath(timestep));

            var field = AllocateField();
            field.Deserialize(bytes);

            field.DataChanged += HandleFieldChanged;

            timestep.Field = field;
            timestep.Modified = false;
        }
        /// <summary>
        /// Writes the field only if it is Modified, then detaches it, leaving Field null as the
        /// paged-out marker.
        /// </summary>
        private void UnloadTimestep(Timestep timestep)
        {
            if (timestep.Modified)
            {
                var filepath = GetTimestepFilepath(timestep);

                var bytes = new byte[timestep.Field.DataSize];
                timestep.Field.Serialize(bytes);
                File.WriteAllBytes(filepath, bytes);

                timestep.Modified = false;
            }

            timestep.Field.DataChanged -= HandleFieldChanged;

            timestep.Field = default(TField);
        }

        private TField AllocateField()
        {
            if (typeof(TField) == typeof(IDenseScalarField<double>))
            {
                return Application.Instance.DataProvider.CreateDenseScalarFieldReal(AlignedBox.UnitCube, Natural3.One, 0.0) as TField;
            }

            throw new Exception($"Unsupported type {typeof(TField)}.");
        }

        /// <summary>
        /// Builds up to WindowSize consecutive indices, starting two before the lower-bound index
        /// and cut at the end of the list. Example: with ten steps, hint 6 gives 4..8, hint 1 gives
        /// 0..4, and hint 9 gives 7..9. Calls from locked methods re-enter the lock on the same
        /// thread.
        /// </summary>
        private void UpdateWindow(double time)
        {
            lock (SyncData)
            {
                LastRequestedTime = time;

                Window.Clear();

                var hintIndex = FindInfIndex(time);
                var start = System.Math.Max(0, hintIndex - (WindowSize / 2));

                for (var i = 0; i < WindowSize; ++i)
                {
                    if (start + i < Timesteps.Count)
                    {
                        Window.Add(start + i);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one step per lock acquisition, cycling insertIndex through the list, so callers
        /// wait for at most one load or unload. insertIndex wraps to 0 at the end or when the list
        /// shrinks. The loop runs until the application stops or OnDestroy nulls CacheTask.
        /// </summary>
        private void BackgroundUpdateFunction(IParallelExecution execution)
        {
            var app = Application.Instance;

            var insertIndex = 0;
            while (app.Running)
            {
                lock (SyncData)
                {
                    if (CacheTask == null)
                    {
                        break;
                    }

                    if (insertIndex >= Timesteps.Count)
                    {
                        insertIndex = 0;
                    }

                    if (Timesteps.Count == 0)
                    {
                        continue;
                    }

                    var timestep = Timesteps[insertIndex];

                    var load = timestep.Field == default(TField) && Window.Contains(insertIndex);
                    if (load)
                    {
                        LoadTimestep(timestep);
                    }

                    var unload = timestep.Field != default(TField) && !Window.Contains(insertIndex);
                    if (unload)
                    {
                        UnloadTimestep(timestep);
                    }

                    insertIndex++;
                }
            }
        }

        /// <summary>
        /// Writes modified steps without unloading them. Only steps with a field ever get Modified
        /// set, so Field is never null here.
        /// </summary>
        private void FlushCache()
        {
            foreach (var timestep in Timesteps)
            {
                if (timestep.Modified)
                {
                    var filepath = GetTimestepFilepath(timestep);

                    var bytes = new byte[timestep.Field.DataSize];
                    timestep.Field.Serialize(bytes);
                    File.WriteAllBytes(filepath, bytes);

                    timestep.Modified = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from an Int32 count followed by a time and 16 Id bytes per step. All
        /// steps start on disk only, and the window is empty until the next request.
        /// </summary>
        private void ReadTableFile()
        {
            Timesteps.Clear();
            Window.Clear();

            using (var stream = new MemoryStream(File.ReadAllBytes(GetTableFilepath())))
            {
                using (var textReader = new BinaryReader(stream))
                {
                    var count = textReader.ReadInt32();

                    for (var i = 0; i < count; ++i)
                    {
                        var time = textReader.ReadDouble();
                        var id = new UniqueId(textReader.ReadBytes(16));
                        var timestep = new Timestep()
                        {
                            Time = time,
                            Id = id,
                            Field = default(TField),
                            Modified = false
                        };
                        Timesteps.Add(timestep);
                    }
                }
            }
        }
        private void WriteTableFile()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(Timesteps.Count);
                    foreach (var timestep in Timesteps)
                    {
                        writer.Write(timestep.Time);
                        // BinaryWriter writes the raw bytes with no length prefix, so the reader
                        // must take a fixed 16.
                        writer.Write(timestep.Id.ToBytes());
                    }
                }

                File.WriteAllBytes(GetTableFilepath(), stream.ToArray());
            }
        }

        /// <summary>
        /// Flushes first, so every step file matches memory before archiving. The entries use bare
        /// file names.
        /// </summary>
        private void ZipTempFolder(string filepath)
        {
            lock (SyncData)
            {
                FlushCache();

                using (var archive = ZipFile.Open(filepath, ZipArchiveMode.Create))
                {
                    var files = Directory.GetFiles(GetTempPath());

                    foreach (var file in files)
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file));
                    }
                }
            }
        }
        private void UnzipTempFolder(string filepath)
        {
            using (var archive = ZipFile.OpenRead(filepath))
            {
                archive.ExtractToDirectory(GetTempPath());
            }
        }

        /// <summary>
        /// One folder per entity Id, created if it is missing, so every path built from it can be
        /// read or written.
        /// </summary>
        private string GetTempPath()
        {
            var dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = System.IO.Path.Combine(dir, "Ixbera", "Temp", Id.ToCanonicalFormat());

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }
        private string GetTableFilepath()
        {
            return System.IO.Path.Combine(GetTempPath(), "TimestepTable.dat");
        }
        private string GetTimestepFilepath(Timestep timestep)
        {
            return System.IO.Path.Combine(GetTempPath(), $"{timestep.Id.ToCanonicalFormat()}");
        }

        /// <summary>
        /// Finds the step by field reference, so the next unload or flush writes it.
        /// </summary>
        private void HandleFieldChanged(object sender, RegularFieldUpdateArgs e)
        {
            if (sender is TField field)
            {
                var timestep = Timesteps.Where(x => x.Field == field).First();
                timestep.Modified = true;
            }
        }
    }
}
