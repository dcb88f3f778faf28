using System;
using System.IO;
using System.Reflection;

namespace Daltemex.IO
{
    /// <summary>
    /// Utility class for getting paths and path related information.
    /// </summary>
    public static class Path
    {

        /// <summary>
        /// Gets the application path.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="System.Exception"></exception>
        public static string GetAppPath(Assembly assembly)
        {
            try
            {
                string appPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string drive = "Drive ";

                if (appPath.Length > 0)
                {
                    char c = appPath[0];
                    drive += c.ToString().ToUpper();
                }

                //Create the applications directory
                string applicationDir = appPath + "\\Daltemex\\Moxie";
                if (!Directory.Exists(applicationDir))
                {
                    Directory.CreateDirectory(applicationDir);
                    DirectoryPermissionHelper.SetFullPermissionForEveryone(applicationDir);
                }

                appPath = appPath + "\\Daltemex\\Moxie\\" + drive;

                string moxiePath = assembly.Location;

                moxiePath = StripFileName(moxiePath);
                //Get rid of the drive letter and colon
                moxiePath = moxiePath.Remove(0, moxiePath.IndexOf(':') + 1);

                //Add Moxie path to AppDataPath
                appPath = appPath + moxiePath;

                //End with a '\'
                if (appPath.EndsWith("\\") == false)
                {
                    appPath = appPath + "\\";
                }

                //Add the directory
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                    DirectoryPermissionHelper.SetFullPermissionForEveryone(appPath);
                }

                //Add Assembly name
                appPath = appPath + assembly.GetName().Name + "\\";

                return appPath;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stripes the name of the file.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>System.String.</returns>
        public static string StripFileName(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            string result;
            string[] sSplit = source.Split(new[] { '\\' });

            if (sSplit == null)
            {
                return "C:\\";
            }

            if (sSplit.Length == 0)
            {
                return "C:\\";
            }

            result = string.Empty;

            for (var i = 0; i < sSplit.Length - 1; i++)
            {
                result = result + sSplit[i] + "\\";
            }

            return result;
        }
    }
}
