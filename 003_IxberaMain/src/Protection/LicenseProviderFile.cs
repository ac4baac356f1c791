/*
 * Saves and loads the license provider registry as a single-entity archive in a fixed file under
 * the user's Personal folder. Write and Read are both coroutines driven by an ICoroutineExecution.
 * Read first probes only the manifest, then reads the full content. On each failure it shows a
 * dialog, waits for it and stops.
 */
using System;
using System.Collections;
using System.IO;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Protection
{
	#region Class

	public sealed class LicenseProviderFile
	{
		#region Internals

		private static string RegistryFilepath
		{
			// The path is rebuilt on each access, and Write and Read both use it, so they always
			// agree on the file.
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera", "Common", "LicenseProviders.dat"); }
		}

		private static string RegistryDescription
		{
			// Written as the manifest description and compared on reading, so an archive with any
			// other description is rejected.
			get { return "LicenseProviderRegistry"; }
		}

		#endregion
		#region Properties

		public LicenseProviderRegistry Registry
		{
			get; set;
		}

		#endregion
		#region Methods

		public IEnumerator Write(ICoroutineExecution execution)
		{
			// Without a registry nothing is written and no directory is created.
			if (Registry == null) yield break;

			// Create the directory where the file should be located
			Directory.CreateDirectory(Path.GetDirectoryName(RegistryFilepath));

			// Write the archive; no need to be asynchronous
			var content = new IEntity[] { Registry };
			// The archive carries the registry as its only content, with an empty library.
			var library = new IEntity[0];

			using (var archive = Archive.Write(nameof(LicenseProviderFile), "Ixbera GmbH", RegistryFilepath, RegistryDescription, Timestamp.Now, null, content, library))
			{
				archive.WriteToFile(RegistryFilepath);
			}
		}

		public IEnumerator Read(ICoroutineExecution execution)
		{
			// Has the registry file been created?
			if (!File.Exists(LicenseProviderFile.RegistryFilepath))
			{
				// Yielding the dialog's Begin waits for the dialog before leaving; Registry is
				// then cleared so no earlier value survives a failed read.
				yield return new DialogFailure("The license provider registry file does not exist.").Begin();

				Registry = null;
				yield break;
			}

			// Try to open the file
			using (var archive = Archive.Read())
			{
				// This first archive only probes the file to get its manifest; the content is read
				// by the second archive below.
				archive.ProbeFile(LicenseProviderFile.RegistryFilepath);

				// Check the archive manifest
				if (archive.Manifest == null)
				{
					yield return new DialogFailure("Unable to read the license provider registry file.").Begin();

					Registry = null;
					yield break;
				}
				else if (archive.Manifest.Description != LicenseProviderFile.RegistryDescription)
				{
					yield return new DialogFailure("The license provider registry file has an incorrect manifest.").Begin();

					Registry = null;
					yield break;
				}
			}

			// Read the content
			using (var archive = Archive.Read(new IEntity[0]))
			{
				// Read the content
				var readTask = archive.ReadFromFile(Application.Instance.UserInterface.HighSpeedClock, LicenseProviderFile.RegistryFilepath);
				// Yielding the task suspends the coroutine until the file read finishes and Result
				// is set.
				yield return readTask;

				if (readTask.Result != TaskResult.Success)
				{
					yield return new DialogFailure("Failed to read the license provider registry file.").Begin();

					Registry = null;
					yield break;
				}

				// Check the content
				if (!archive.Content.TryFind(out LicenseProviderRegistry registry))
				{
					yield return new DialogFailure("The license provider registry file is corrupted.").Begin();

					execution.Result = TaskResult.Failure;
					yield break;
				}

				// Remember the content
				Registry = registry;
			}
		}

		#endregion
		#region Construction

		public LicenseProviderFile(LicenseProviderRegistry registry = null)
		{
			Registry = registry;
		}

		#endregion
	}

	#endregion
}
