/*
 * Imports STL triangle meshes, in ASCII or binary form, into a render mesh or a model's mesh, with
 * the work wrapped in a ParallelTask. The file is read from disk, or from the assembly's embedded
 * resources when the path equals an embedded filename. Its format is detected first, then parsed
 * by either a line-driven state machine or a fixed-layout binary reader. Each facet becomes three
 * unshared vertices with a flat normal computed from the vertex order, and the stored normal is
 * ignored. The collected arrays are handed to SetSurfaceData in one call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Data
{
	public sealed class LegacyModelImporter
	{
		/// <summary>
		/// Invalid is returned only for a null or empty path, and Unknown when neither format check
		/// passes.
		/// </summary>
		private enum FileFormat : int
		{
			Text = 0,
			Binary,
			Unknown,
			Invalid
		}
		/// <summary>
		/// The states follow the ASCII STL keyword order; EndSolid is never assigned, because
		/// endsolid is recognised while in the FacetNormal state.
		/// </summary>
		private enum TextStreamState : int
		{
			Solid = 0,
			FacetNormal,
			OuterLoop,
			Vertex,
			EndLoop,
			EndFacet,
			EndSolid
		}

		/// <summary>
		/// Only builds the task; the file is read later, when the task runs Execute on its
		/// execution context.
		/// </summary>
		public ITask ImportSTLFile(string filepath, IRenderMesh mesh)
		{
			return new ParallelTask("Import STL File", (IParallelExecution execution) => { this.Execute(execution, filepath, mesh); });
		}
		/// <summary>
		/// Same as the mesh overload, but Execute also resets the model's name and transform before
		/// filling model.Mesh.
		/// </summary>
		public ITask ImportSTLFile(string filepath, IModelData model)
		{
			return new ParallelTask("Import STL File", (IParallelExecution execution) => { this.Execute(execution, filepath, model); });
		}

		private void Execute(IParallelExecution execution, string filepath, IModelData model)
		{
			// Forces the worker thread's culture so that double.Parse in the text path reads "."
			// as the decimal separator.
			Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en");

			FileInfo fileinfo = new FileInfo(filepath);
			// The name is the file name with its extension cut off, e.g. "part.stl" gives
			// IndexOf(".stl") = 4 and the name "part".
			int index = fileinfo.Name.IndexOf(fileinfo.Extension);
			string name = fileinfo.Name.Remove(index);
			model.Name = name;
			model.Scale = Real3.One;
			model.Rotation = Quaternion.Identity;
			model.Translation = Real3.Zero;

			bool embedded = false;
			// The path must equal an embedded filename exactly; a match switches every later read
			// to AssemblyResources.GetFileStream.
			foreach (string embeddedFilepath in AssemblyResources.EmbeddedFilenames)
			{
				if (filepath == embeddedFilepath)
				{
					embedded = true;
					break;
				}
			}

			FileFormat format = DetectFileFormat(filepath, embedded);
			switch (format)
			{
				case FileFormat.Text:
					this.ImportTextFile(execution, filepath, embedded, model.Mesh);
					break;
				case FileFormat.Binary:
					this.ImportBinaryFile(execution, filepath, embedded, model.Mesh);
					break;
				// When detection fails, the binary parser is still tried, so any failure surfaces
				// as a read exception there.
				case FileFormat.Unknown:
					this.ImportBinaryFile(execution, filepath, embedded, model.Mesh);
					break;
				default:
					Log.Failure("Error: The specified file is invalid.");
					throw new Exception();
			}

			// Reached only when the import returned without throwing; every failure path above
			// throws instead of setting a result.
			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
		}
		private void Execute(IParallelExecution execution, string filepath, IRenderMesh mesh)
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en");

			bool embedded = false;
			foreach (string embeddedFilepath in AssemblyResources.EmbeddedFilenames)
			{
				if (filepath == embeddedFilepath)
				{
					embedded = true;
					break;
				}
			}

			FileFormat format = DetectFileFormat(filepath, embedded);
			switch (format)
			{
				case FileFormat.Text:
					this.ImportTextFile(execution, filepath, embedded, mesh);
					break;
				case FileFormat.Binary:
					this.ImportBinaryFile(execution, filepath, embedded, mesh);
					break;
				case FileFormat.Unknown:
					this.ImportBinaryFile(execution, filepath, embedded, mesh);
					break;
				default:
					Log.Failure("Error: The specified file is invalid.");
					throw new Exception();
			}

			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
		}

		private FileFormat DetectFileFormat(string filepath, bool embedded)
		{
			if (filepath == null || filepath == string.Empty)
			{
				Log.Failure("Specified filepath is invalid.");
				return FileFormat.Invalid;
			}
			// Binary is tested first because a binary header may itself begin with "solid" and
			// would then also pass the text check.
			if (this.ConfirmBinaryFormat(filepath, embedded))
			{
				return FileFormat.Binary;
			}
			if (this.ConfirmTextFormat(filepath, embedded))
			{
				return FileFormat.Text;
			}
			Log.Warning("Unable to detect file format.");
			return FileFormat.Unknown;
		}
		private bool ConfirmTextFormat(string filepath, bool embedded)
		{
			// Unanchored and case-insensitive, so "solid" anywhere in the first line counts as
			// text.
			Regex regex = new Regex("solid", RegexOptions.IgnoreCase);
			string line = string.Empty;
			StreamReader reader = null;

			try
			{
				if (embedded)
				{
					reader = new StreamReader(AssemblyResources.GetFileStream(filepath));
				}
				else
				{
					reader = new StreamReader(File.OpenRead(filepath));
				}
				line = reader.ReadLine();
			}
			catch
			{
				return false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
			}

			if (regex.IsMatch(line))
			{
				return true;
			}
			return false;
		}
		private bool ConfirmBinaryFormat(string filepath, bool embedded)
		{
			uint facetCount = 0;
			long fileLength = 0;
			BinaryReader reader = null;

			try
			{
				if (embedded)
				{
					reader = new BinaryReader(AssemblyResources.GetFileStream(filepath));
				}
				else
				{
					// The whole file is loaded into memory so that BaseStream.Length is known for
					// the size check below.
					reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(filepath)));
				}
				fileLength = reader.BaseStream.Length;

				// Skips the 80-byte binary header and reads the 32-bit facet count that follows
				// it.
				reader.ReadBytes(80);
				facetCount = reader.ReadUInt32();
			}
			catch
			{
				return false;
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
			}

			// A binary STL is exactly 84 bytes plus 50 per facet, e.g. 2 facets give 184 bytes;
			// any other length rejects the format.
			if (fileLength - 84 == facetCount * 50)
			{
				return true;
			}
			return false;
		}
		private void ImportTextFile(IParallelExecution execution, string filepath, bool embedded, IRenderMesh mesh)
		{
			StreamReader reader = null;

			if (embedded)
			{
				reader = new StreamReader(AssemblyResources.GetFileStream(filepath));
			}
			else
			{
				reader = new StreamReader(new MemoryStream(File.ReadAllBytes(filepath)));
			}

			if (reader == null)
			{
				Log.Failure("Error: Unable to open text reader.");
				throw new Exception();
			}

			var vertices = new List<Real3>();
			var normals = new List<Real3>();
			var triangles = new List<Natural3>();
			// The patterns are indexed 0 to 6 in the order of TextStreamState and are matched per
			// line against the current state.
			Regex[] regex = new Regex[]
			{
				new Regex("^(\\s*)solid.*", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)facet(\\s*)normal(\\s)(\\S*)(\\s)(\\S*)(\\s)(\\S*)", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)outer(\\s*)loop", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)vertex(\\s*)(\\S*)(\\s*)(\\S*)(\\s*)(\\S*)", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)endloop", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)endfacet", RegexOptions.IgnoreCase),
				new Regex("^(\\s*)endsolid.*", RegexOptions.IgnoreCase)
			};

			TextStreamState state = TextStreamState.Solid;
			string line = null;
			int lineCount = 0;
			// Counts completed facets; facet k owns vertex indices 3k, 3k+1 and 3k+2.
			ulong triangleIndexOffset = 0;

			while ((line = reader.ReadLine()) != null)
			{
				lineCount++;

				switch (state)
				{
					// The first line must be a solid line; after that the machine cycles from
					// FacetNormal through EndFacet for each facet.
					case TextStreamState.Solid:

						if (!regex[0].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}
						state = TextStreamState.FacetNormal;

						break;
					case TextStreamState.FacetNormal:

						// The normal values on the facet line are matched but not used, because
						// the normal is recomputed from the vertices.
						if (regex[1].IsMatch(line))
						{
							state = TextStreamState.OuterLoop;
						}
						else if (regex[6].IsMatch(line))
						{
							// endsolid finishes the import; this is the only way the text parser
							// returns normally.
							mesh.SetSurfaceData((ulong)vertices.Count, (ulong)triangles.Count, vertices.ToArray(), normals.ToArray(), triangles.ToArray());
							return;
						}
						else
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}

						break;
					case TextStreamState.OuterLoop:

						if (!regex[2].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}
						state = TextStreamState.Vertex;

						break;
					case TextStreamState.Vertex:

						// The Vertex state consumes all three vertex lines at once, reading the
						// second and third directly from the reader.
						if (!regex[3].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}

						string[] vertex0 = this.ParseVertexData(line);
						double x0 = double.Parse(vertex0[0]);
						double y0 = double.Parse(vertex0[1]);
						double z0 = double.Parse(vertex0[2]);

						line = reader.ReadLine();
						lineCount++;
						if (!regex[3].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}

						string[] vertex1 = this.ParseVertexData(line);
						double x1 = double.Parse(vertex1[0]);
						double y1 = double.Parse(vertex1[1]);
						double z1 = double.Parse(vertex1[2]);

						line = reader.ReadLine();
						lineCount++;
						if (!regex[3].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}

						string[] vertex2 = this.ParseVertexData(line);
						double x2 = double.Parse(vertex2[0]);
						double y2 = double.Parse(vertex2[1]);
						double z2 = double.Parse(vertex2[2]);

						Real3 v0 = new Real3(x0, y0, z0);
						Real3 v1 = new Real3(x1, y1, z1);
						Real3 v2 = new Real3(x2, y2, z2);
						// (v0-v1)×(v0-v2) equals (v1-v0)×(v2-v0), so counterclockwise vertices
						// give a normal pointing out by the right-hand rule.
						Real3 n = (Function.ProductCross(v0 - v1, v0 - v2)).Normalized;
						// E.g. the third facet (offset 2) gets indices 6, 7 and 8.
						Natural3 f = new Natural3(triangleIndexOffset * 3, triangleIndexOffset * 3 + 1, triangleIndexOffset * 3 + 2);
						vertices.Add(v0);
						vertices.Add(v1);
						vertices.Add(v2);
						normals.Add(n);
						normals.Add(n);
						normals.Add(n);
						triangles.Add(f);

						++triangleIndexOffset;
						state = TextStreamState.EndLoop;

						break;
					case TextStreamState.EndLoop:

						if (!regex[4].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}
						state = TextStreamState.EndFacet;

						break;
					case TextStreamState.EndFacet:

						if (!regex[5].IsMatch(line))
						{
							Log.Failure("Line " + lineCount + " is nonconforming.");
							throw new Exception();
						}
						state = TextStreamState.FacetNormal;

						break;
					// Reached only for EndSolid, which is never assigned, and it only logs.
					default:
						Log.Failure("Line " + lineCount + " is nonconforming.");
						break;
				}
			}

			// The stream ran out before an endsolid line, so the input is treated as truncated.
			throw new Exception();
		}
		private void ImportBinaryFile(IParallelExecution execution, string filepath, bool embedded, IRenderMesh mesh)
		{
			BinaryReader reader = null;

			if (embedded)
			{
				reader = new BinaryReader(AssemblyResources.GetFileStream(filepath));
			}
			else
			{
				reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(filepath)));
			}

			if (reader == null)
			{
				Log.Failure("Error: Unable to open binary reader.");
				throw new Exception();
			}

			var vertices = new List<Real3>();
			var normals = new List<Real3>();
			var triangles = new List<Natural3>();

			// Binary layout per the STL format: an 80-byte header, a uint32 facet count, then
			// 50-byte facets.
			reader.ReadBytes(80);
			ulong facetCount = reader.ReadUInt32();
			for (ulong index = 0; index < facetCount; index++)
			{
				// Skips the stored normal (three floats); the normal is recomputed below.
				reader.ReadBytes(12);
				float x0 = reader.ReadSingle();
				float y0 = reader.ReadSingle();
				float z0 = reader.ReadSingle();
				float x1 = reader.ReadSingle();
				float y1 = reader.ReadSingle();
				float z1 = reader.ReadSingle();
				float x2 = reader.ReadSingle();
				float y2 = reader.ReadSingle();
				float z2 = reader.ReadSingle();
				Real3 v0 = new Real3(x0, y0, z0);
				Real3 v1 = new Real3(x1, y1, z1);
				Real3 v2 = new Real3(x2, y2, z2);
				Real3 n = (Function.ProductCross(v0 - v1, v0 - v2)).Normalized;
				Natural3 f = new Natural3(index * 3, index * 3 + 1, index * 3 + 2);
				// Skips the 2-byte attribute count that ends each 50-byte facet.
				reader.ReadInt16();

				vertices.Add(v0);
				vertices.Add(v1);
				vertices.Add(v2);
				normals.Add(n);
				normals.Add(n);
				normals.Add(n);
				triangles.Add(f);

				// Progress is reported on facets 0, 1000, 2000 and so on, e.g. index 3000 of 12000
				// gives 0.25.
				if (index % 1000 == 0)
				{
					execution.Progress = (double)index / facetCount;
					execution.CheckStatus();
				}
			}

			mesh.SetSurfaceData((ulong)vertices.Count, (ulong)triangles.Count, vertices.ToArray(), normals.ToArray(), triangles.ToArray());
		}
		private string[] ParseVertexData(string data)
		{
			// Matches optionally negative decimals with an optional exponent, e.g. "vertex 1.5 -2
			// 3e-1" yields "1.5", "-2" and "3e-1"; a leading "+" is not captured.
			Regex regex = new Regex("-?([0-9]+\\.?[0-9]*|\\.[0-9]+)([eE][\\+\\-]?[0-9]+)?");
			MatchCollection matches = regex.Matches(data);
			// Returns null when fewer than three numbers are found; when there are more, only the
			// first three are kept.
			if (3 > matches.Count)
			{
				Log.Failure("Invalid numeric format.");
				return null;
			}

			string[] result = new string[3];
			for (int i = 0; i < 3; i++)
			{
				result[i] = matches[i].Value;
			}
			return result;
		}
	}
}
