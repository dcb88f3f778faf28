/*
 * Validates a destination folder path entered through a WPF binding. The input must be a UNC path
 * or a drive-qualified path. It is normalized with Path.GetFullPath and lowercased, then rejected
 * if it lies under the parent of the system folder or under Program Files, if it contains those
 * folders or a WinNT folder on any drive, or if it is a bare drive root. Each failure returns a
 * resource message, or the exception text when normalization throws.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Daltemex.SyncManager.Properties;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
	public class DsToFileSystemPathValidationRule : ValidationRule
	{
        public TaskType SyncTaskType { get; set; }
		#region Validate Method
	

		///<summary>
		///When overridden in a derived class, performs validation checks on a value.
		///</summary>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// A value that is not a string becomes null and fails as an empty path.
			string fileSystemPath = value as string;

            // call a non-public helper method.
			return ValidateInternal(fileSystemPath, cultureInfo);
		}

		#endregion Validate Method

        

        #region Non-Public Method

        private ValidationResult ValidateInternal(string fileSystemPath, CultureInfo cultureInfo)
        {
            if (string.IsNullOrEmpty(fileSystemPath))
            {
                return new ValidationResult(false, Resources.InvalidPathStringEmpty);
            }

            // Only paths that start with a double backslash or contain a colon-backslash pass, so
            // a relative path such as folder\sub is rejected.
            if (fileSystemPath.StartsWith(@"\\") || fileSystemPath.Contains(":\\"))
            {
                try
                {
                    // GetFullPath resolves segments such as .. before the folder checks run, and
                    // when it throws, its message becomes the validation error.
                    fileSystemPath = Path.GetFullPath(fileSystemPath);
                }
                catch (Exception ex)
                {
                    return new ValidationResult(false, ex.Message);
                }
            }
            else
            {
                return new ValidationResult(false, Resources.InvalidPathString);
            }

            //This should detect most/all UNC format, mapped UNC format, and local paths on a client or server. Accounts for synching with self.
            fileSystemPath = fileSystemPath.ToLower();

            string system32Dir = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.System).ToLower());
            string programFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToLower();

            if (fileSystemPath.StartsWith(system32Dir) || fileSystemPath.StartsWith(programFilesDir))
            {
                return new ValidationResult(false, Resources.InvalidPathSystemFolderSelected);
            }
            else
            {
                if (!string.IsNullOrEmpty(system32Dir) && system32Dir.Length > 0)
                {
                    // Dropping the first character removes the drive letter, so c:\windows becomes
                    // :\windows and the Contains check below also matches d:\windows.
                    system32Dir = system32Dir.Substring(1);
                }

                if (!string.IsNullOrEmpty(programFilesDir) && programFilesDir.Length > 0)
                {
                    programFilesDir = programFilesDir.Substring(1);
                }

                if (fileSystemPath.Contains(system32Dir)
                    || fileSystemPath.Contains(@":\WinNT".ToLower())
                    || fileSystemPath.Contains(programFilesDir))
                {
                    return new ValidationResult(false, Resources.InvalidPathSystemFolderSelected);
                }

                // "a" to "z"
                for (int i = 97; i <= 122; i++)
                {
                    // Because the path is lowercased, a bare root such as d:\ equals the letter
                    // plus colon-backslash and is rejected.
                    if (Convert.ToChar(i) + @":\" == fileSystemPath)
                    {
                        return new ValidationResult(false, Resources.InvalidPathRootFolderSelected);
                    }
                }

                return ValidationResult.ValidResult;
            }
        }
        #endregion Non-Public Method
	}
}
