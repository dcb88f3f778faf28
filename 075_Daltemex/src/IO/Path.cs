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
                string s = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string drive = "Drive ";

                if (s.Length > 0)
                {
                    char c = s[0];
                    drive += c.ToString().ToUpper();
                }

                //Create the applications directory
                string applicationDir = s + "\\Daltemex\\Moxie";
                if (!Directory.Exists(applicationDir))
                {
                    Directory.CreateDirectory(applicationDir);
                    DirectoryPermissionHelper.SetFullPermissionForEveryone(applicationDir);
                }

                s = s + "\\Daltemex\\Moxie\\" + drive;

                string moxiePath = assembly.Location;

                moxiePath = StripFileName(moxiePath);
                //Get rid of the drive letter and colon
                moxiePath = moxiePath.Remove(0, moxiePath.IndexOf(':') + 1);

                //Add Moxie path to AppDataPath
                s = s + moxiePath;

                //End with a '\'
                if (s.EndsWith("\\") == false)
                {
                    s = s + "\\";
                }

                //Add the directory
                if (!Directory.Exists(s))
                {
                    Directory.CreateDirectory(s);
                    DirectoryPermissionHelper.SetFullPermissionForEveryone(s);
                }

                //Add Assembly name
                s = s + assembly.GetName().Name + "\\";

                return s;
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
