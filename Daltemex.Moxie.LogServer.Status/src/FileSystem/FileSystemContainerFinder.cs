/*
 * Answers whether a container file exists for a computer by searching beneath a root directory
 * laid out as forest, domain and computer folders. TryFindContainer converts the three names to
 * file-system-safe folder names, builds the path, and looks recursively for a file ending in the
 * container id and the .ovxgz extension. Its return value says whether the search could run; the
 * result output says whether a file was found, and errors is null on success.
 */
using System;
using Daltemex.Moxie.LogServer.Status.FileSystem;
using System.IO;
using System.Globalization;
using Daltemex.Moxie.ContentLogging.IO;
using System.Linq;


namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
	public class
		FileSystemContainerFinder : IContainerFinder
	{
		private readonly
			String _RootDirectory;

		private readonly FileSystemSafeNameConverter _NameConverter =
			new FileSystemSafeNameConverter();

		public
			FileSystemContainerFinder(
				String rootDirectory)
		{
			if(rootDirectory == null)
			{
				throw
					new ArgumentNullException(
						"rootDirectory");
			}

			if (String.IsNullOrWhiteSpace(rootDirectory))
			{
				throw
					new ArgumentException(
						"Empty or whitespace.",
						"rootDirectory");
			}

			_RootDirectory = rootDirectory;
		}

		public
			Boolean
			TryFindContainer(
				Guid containerId,
				String forest,
				String domain,
				String computerName,
				out Boolean result,
				out String[] errors)
		{
			// Invalid arguments throw rather than return false, because these checks sit outside
			// the try block below.
			if(containerId == default(Guid))
			{
				throw
					new ArgumentException(
						"Cannot be zero guid.",
						"containerId");
			}

			if(forest == null)
			{
				throw
					new ArgumentNullException(
						"forest");
			}

			if(String.IsNullOrWhiteSpace(forest))
			{
				throw
					new ArgumentException(
						"Empty or whitespace.",
						"forest");
			}

			if(domain == null)
			{
				throw
					new ArgumentNullException(
						"domain");
			}

			if(String.IsNullOrWhiteSpace(domain))
			{
				throw
					new ArgumentException(
						"Empty or whitespace.",
						"domain");
			}

			if(computerName == null)
			{
				throw
					new ArgumentNullException(
						"computerName");
			}

			if(String.IsNullOrWhiteSpace(computerName))
			{
				throw
					new ArgumentException(
						"Empty or whitespace.",
						"computerName");
			}
			

			Boolean couldFind;
			// Any exception from name conversion or the directory scan, such as
			// DirectoryNotFoundException when the computer's folder is missing, is caught and
			// turned into a false return with the exception message as the only error.
			try
			{
				string safeForestFolderName = null;
				string safeDomainFolderName = null;
				string safeComputerFolderName = null;
				string[] convertErrors = null;

				var gotSafeNames =
					_NameConverter.TryGetSafeActiveDirectoryFolderNames(
						forest,
						out safeForestFolderName,
						domain,
						out safeDomainFolderName,
						computerName,
						out safeComputerFolderName,
						out convertErrors);

				if (gotSafeNames == false)
				{
					var errorMessage =
						String.Format(
							CultureInfo.InvariantCulture,
							"Could not con get safe folder names.");

					errors =
						new[] { errorMessage }.Concat(convertErrors).ToArray();

					result =
						false;

					return
						false;
				}

				var searchFolder =
					Path.Combine(
						_RootDirectory,
						safeForestFolderName,
						safeDomainFolderName,
						safeComputerFolderName);

				var directoryInfo =
					new DirectoryInfo(
						searchFolder);

				// The pattern is a wildcard plus the id in D format, for example
				// *1b4e28ba-2fa1-11d2-883f-0800200c9a66.ovxgz, so any file whose name ends with
				// the id and extension matches at any depth.
				var files =
					directoryInfo.EnumerateFiles(
						String.Concat(
							"*",
							containerId.ToString("D", CultureInfo.InvariantCulture),
							".ovxgz"),
						SearchOption.AllDirectories);

				var foundOne =
					files.Any();

				result =
					foundOne;

				errors =
					null;

				couldFind =
					true;
			}
			catch(Exception ex)
			{
				result =
					false;

				errors =
					new[] { ex.Message };

				couldFind =
					false;
			}

			return
				couldFind;
		}
	}
}
