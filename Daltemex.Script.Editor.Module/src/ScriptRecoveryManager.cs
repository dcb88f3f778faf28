/*
 * Keeps auto-saved script text in a fixed folder under the user's application data, so it can be
 * offered back after a restart. Construction reads every file already in that folder into
 * RecoveredScripts. SaveScripts writes one ".script" file for each document changed since its last
 * save, and DeleteRecoveredScripts empties the folder. All three use the same folder path and
 * ignore any exception from disk access.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltemex.Script.Editor.Module
{
    public class ScriptRecoveryManager
    {
        private List<ScriptItem> recoveredScripts;
        private string autoSaveFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Daltemex", "Moxie", "Scripts", "AutoSave");

        public ScriptRecoveryManager()
        {
            recoveredScripts = new List<ScriptItem>();

            // If the folder does not exist there is nothing to recover, and the list stays empty
            // rather than null.
            if (Directory.Exists(autoSaveFolder))
                RecoverScripts();
        }

        private List<ScriptItem> RecoverScripts()
        {
            try
            {
                // Every file in the folder is read, whatever its extension. Its Description is the
                // file name without the extension, so "Report.script" becomes "Report". An
                // exception ends the loop but keeps the items already added.
                IEnumerable<string> scriptsOnDisk = Directory.EnumerateFiles(autoSaveFolder);
                
                string scriptContent;
                foreach (string scriptfile in scriptsOnDisk)
                {
                    scriptContent = File.ReadAllText(scriptfile);
                    recoveredScripts.Add(new ScriptItem
                    {
                        Script = scriptContent,
                        Description = Path.GetFileNameWithoutExtension(scriptfile)
                    });
                }
                
            }
            catch (Exception)
            {
            }

            return recoveredScripts;
        }

        public List<ScriptItem> RecoveredScripts { get { return recoveredScripts; } }

        public void SaveScripts(ScriptDocumentCollection _Documents, Dictionary<ScriptItem, string> _TabHeaders)
        {
            if (!Directory.Exists(autoSaveFolder))
            {
                try
                {
                    Directory.CreateDirectory(autoSaveFolder);
                }
                catch (Exception)
                {
                }
            }

            try
            { 
                string fileName;
                foreach (ScriptDocument document in _Documents)
                {
                    fileName = string.Empty;
                    // Unchanged documents are skipped. A saved document is named after
                    // DataItem.Name, and an empty name writes no file. A new document uses its tab
                    // header, so the header "Script 1" writes "Script 1.script". A document
                    // missing from _TabHeaders throws, and the documents after it are not written.
                    if (document.IsChangedSinceLastSave)
                    {
                        //if not a new script
                        if (document.DataItem != null)
                        {
                            if (!string.IsNullOrEmpty(document.DataItem.Name))
                                fileName = autoSaveFolder + "\\" + document.DataItem.Name +
                                           ".script";
                        }
                        //a new script
                        else
                        {
                            fileName = autoSaveFolder + "\\" + _TabHeaders[document.ScriptItem] +
                                       ".script";
                        }

                        if (!string.IsNullOrEmpty(fileName))
                            File.WriteAllText(fileName, document.ScriptItem.Script);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void DeleteRecoveredScripts()
        {
            try
            {
                // Deletes every file in the folder, not only those listed in RecoveredScripts; the
                // folder itself remains.
                foreach (string file in Directory.GetFiles(autoSaveFolder))
                {
                    File.Delete(file);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
