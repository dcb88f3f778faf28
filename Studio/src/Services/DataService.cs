/*
 * Serves host requests named by a prefixed string that open web pages, e-mail, help files or an
 * options page. Open dispatches on the prefix to a private opener that splits the name on ':' and
 * maps the parts to a target, which is then handed to Process.Start, the help provider or the
 * Options command. Unknown prefixes and unknown keys do nothing. ShowYesNoMessage and Exists are
 * small helpers over a message box on the main form and File.Exists.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Daltemex.Studio.Services
{
    
    /// <summary>
    /// Provides access to the data service.
    /// </summary>
    public class DataService : Module.Services.HostServiceBase, Module.Services.IDataService
    {

        public DataService()
        {
            Name = "Data Service";
        }

        public static bool ShowYesNoMessage(string text)
        {
            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show(App.MainForm, text, "Daltemex Moxie Studio", System.Windows.MessageBoxButton.YesNo);
            return result == System.Windows.MessageBoxResult.Yes;
        }

        /// <summary>
        /// Specify whether a file exists.
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>Return whether a file exists.</returns>
        public bool Exists(
            string path
            )
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Opens a specific data item such as an email address or web url.
        /// </summary>
        /// <param name="name">The name of the data item</param>
        /// <remarks>
        /// <para>mailto:support</para>
        /// <para>help:designer:7628:chm</para>
        /// <para>help:studio:0:pdf</para>
        /// </remarks>
        public void Open(
            string name
            )
        {
            if (string.IsNullOrEmpty(name)) return;
            // StartsWith here is case-sensitive, so "HTTP:" is ignored, and a name beginning
            // "https:" matches no prefix and is ignored as well.
            if (name.StartsWith("http:"))
            {
                OpenWeb(name);
            }
            else if (name.StartsWith("mailto:"))
            {
                OpenEmail(name);
            }
            else if (name.StartsWith("help:"))
            {
                OpenHelp(name);
            }
            else if (name.StartsWith("options:"))
            {
                OpenOptions(name);
            }
        }

        #region Open Methods

        /// <summary>
        /// Opens the URI through the shell; a Win32Exception from a missing handler is only traced.
        /// </summary>
        internal void Open(Uri uri)
        {
            try
            {
                Process.Start(uri.AbsoluteUri);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                Trace.WriteLine("Unable to find website: " + uri.AbsoluteUri);
            }
        }

        private void OpenEmail(string name)
        {
            string emailto = string.Empty;
            string[] items = name.Split(':');
            // Only "mailto:support" in any letter case yields an address; "mailto:support:x" has
            // three parts and is ignored.
            if (items.Length == 2 && items[1].ToLower() == "support")
            {
                emailto = "Support@vendor.example?subject=Moxie";
            }
            if (!string.IsNullOrEmpty(emailto))
            {
                Process.Start($"mailto:{emailto}");
            }
        }

        private void OpenHelp(string name)
        {
            string fileName = string.Empty;
            int helpId = 0;
            string[] items = name.Split(':');
            // The form is help:name:id:ext, chosen by the last part; "help:designer:7628:chm"
            // gives file "User Guide for designer.chm" and topic 7628, and a non-numeric id leaves
            // helpId at 0.
            if (string.Compare(items[items.Length - 1], "chm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                //help:studio:0:chm
                //help:designer:7628:chm
                fileName = $"User Guide for {items[1]}.{"chm"}";
                int.TryParse(items[2], out helpId);
            }
            else if (string.Compare(items[items.Length - 1], "pdf", StringComparison.OrdinalIgnoreCase) == 0)
            {
                //help:studio:7628:pdf
                fileName = $"User Guide for {items[1]}.{items[3].ToLower()}";
                int.TryParse(items[2], out helpId);
                // OpenWeb splits this URL at its single ':' into two parts; the second ends in
                // .pdf, so the whole URL is started.
                OpenWeb($"https://www.vendor.example/system/files/my-resources/content/{fileName}");
                return;
            }
            else
                return;
            string filePath;
            // The chm file is searched for by name through AssemblyResolver; when it is not found
            // nothing is shown.
            if (AssemblyResolver.TryFindFile(fileName, out filePath) == false)return;
            // if we have the file, show it...
            string ext = Path.GetExtension(filePath);
            if (string.Compare(ext, ".chm", StringComparison.OrdinalIgnoreCase) != 0) return;
            // An id of 0, including one that failed to parse, opens the table of contents; any
            // other id opens that topic.
            if (helpId == 0)
            {
                Daltemex.Module.HelpProvider.ShowTableOfContents(filePath);
            }
            else
            {
                Daltemex.Module.HelpProvider.ShowTopic(filePath, helpId);
            }
        }

        private void OpenOptions(string name)
        {
            string startUp = string.Empty;
            
            string[] items = name.Split(':');
            // Only two-part names such as "options:page" run the Options command, with the page
            // text as its parameter.
            if (items.Length == 2)
            {
                startUp = items[1];
            }
            if (!string.IsNullOrEmpty(startUp))
            {
                Studio.StudioCommands.Options.Execute(startUp, null);
            }
        }

        private void OpenWeb(string name)
        {
            string url = string.Empty;
            string[] items = name.Split(':');
            // Exactly one ':' is required; a name with more colons leaves url empty and opens
            // nothing.
            if (items.Length == 2)
            {
                string web = items[1].ToLower();
                if (web.StartsWith("//"))
                {
                    url = items[1].Remove(0, 2);
                }
                // Keywords are compared lower-cased, so "http:Forums" also matches "forums".
                if (web == "daltemex")
                {
                    url = "http://www.vendor.example";
                }
                else if (web == "forums")
                {
                    url = "http://www.vendor.example/forums/";
                }
                else if (web == "knowledgebase")
                {
                    url = "http://www.vendor.example/support/knowledge_base.asp";
                }
                else if (web == "whatsnew")
                {
                    // The link carries the running version as formatted by App.VersionToString.
                    url = $"http://www.vendor.example/LNS/moxie_redirect.asp?Action=WN&Version={App.VersionToString(App.Version)}";
                }
                else if (web == "contactus")
                {
                    url = "http://www.vendor.example/company/contact.asp";
                }
                else if (web == "videosamples")
                {
                    url = "https://www.vendor.example/support/instructional-videos";
                }
                else if (web == "sampleworkspaces")
                {
                    url = "https://www.vendor.example/products/moxie-workspace-download";
                }
                else if (web == "elearning")
                {
                    url = "https://www.vendor.example/services/new-project/training/elearning";
                }
                else if (web == "ideas")
                {
                    url = "https://ideas.vendor.example/ideas/new";
                }
                else if (web.ToLower().EndsWith(".pdf"))
                {
                    url = name;
                }
            }

            if (!string.IsNullOrEmpty(url))
            {
                // A failure to start is only traced, as in Open(Uri).
                try
                {
                    Process.Start(url);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    Trace.WriteLine("Unable to find website: " + url);
                }
            }
        }

        #endregion

    }
}
