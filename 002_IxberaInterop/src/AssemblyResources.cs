/*
 * Exposes the resources embedded in this assembly: it lists their names, reads one as text or
 * bytes, and copies a set of them into a folder on disk. The static constructor captures the
 * assembly, caches its resource names and stores a delegate to ReadTextFile. SetNativeCallbacks
 * hands that delegate to the native library so native code can read embedded text through this
 * class, and UnsetNativeCallbacks removes it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

namespace Ixbera.Interop
{
	public static class AssemblyResources
	{
		// Remark: These definitions need to match those in the native resource manager.

		private static readonly Assembly _ThisAssembly;
		private static readonly string[] _EmbeddedFilenames;

		#region Native interface

		private const string LibraryName = "Ixbera.Common.dll";
		/// <summary>
		/// Each entry point is this prefix joined with the function name, for example TypeName +
		/// "SetCallbackReadText".
		/// </summary>
		private const string TypeName = "Ixbera_Common_AssemblyResources_";

		[DllImport(LibraryName, EntryPoint = TypeName + "SetCallbackReadText")]
		private static extern void SetCallbackReadText(FunctionText callback);

		[DllImport(LibraryName, EntryPoint = TypeName + "UnsetCallbackReadText")]
		private static extern void UnsetCallbackReadText();

		[DllImport(LibraryName, EntryPoint = TypeName + "SetCallbackReadData")]
		private static extern void SetCallbackReadData(FunctionData callback);

		[DllImport(LibraryName, EntryPoint = TypeName + "UnsetCallbackReadData")]
		private static extern void UnsetCallbackReadData();

		#endregion

		/// <summary>
		/// Native code passes a resource name and receives that resource's full text.
		/// </summary>
		private delegate string FunctionText(string filename);
		private delegate IntPtr FunctionData(string filename);
		private static FunctionText _callbackReadText;

		public static IEnumerable<string> EmbeddedFilenames => _EmbeddedFilenames;

		/// <summary>Reads the specified embedded text file.</summary>
		public static string ReadTextFile(string filename)
		{
			// GetManifestResourceStream returns null for an unknown name, so a missing resource
			// throws when the reader is built.
			using (Stream stream = _ThisAssembly.GetManifestResourceStream(filename))
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		public static byte[] ReadBinaryFile(string filename)
		{
			using (Stream stream = _ThisAssembly.GetManifestResourceStream(filename))
			using (MemoryStream buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}

		public static void CopyFiles(IEnumerable<string> sourceFilenames, string targetPath)
		{
			// The target folder is created first so its subfolders and files can be written.
			DirectoryInfo targetDirectory = new DirectoryInfo(targetPath);
			if (!targetDirectory.Exists)
				targetDirectory.Create();

			foreach (string sourceFilename in sourceFilenames)
			{
				// Any folder part of the resource name is created under the target so
				// WriteAllBytes finds an existing directory.
				DirectoryInfo subdirectory = new DirectoryInfo(Path.Combine(targetDirectory.FullName, Path.GetDirectoryName(sourceFilename)));
				if (!subdirectory.Exists)
					subdirectory.Create();

				string filename = Path.Combine(targetDirectory.FullName, sourceFilename);
				byte[] bytes = ReadBinaryFile(sourceFilename);
				File.WriteAllBytes(filename, bytes);
			}
		}

		#region Native transfer

		public static void SetNativeCallbacks()
		{
			// The cached field is passed rather than a new delegate, so the instance native code
			// holds stays referenced.
			SetCallbackReadText(_callbackReadText);
		}

		public static void UnsetNativeCallbacks()
		{
			UnsetCallbackReadText();
		}

		#endregion

		static AssemblyResources()
		{
			_ThisAssembly = typeof(AssemblyResources).Assembly;
			// Names are read once here, and EmbeddedFilenames returns this same array.
			_EmbeddedFilenames = _ThisAssembly.GetManifestResourceNames();
			_callbackReadText = ReadTextFile; // Prevent garbage collection
		}
	}
}
