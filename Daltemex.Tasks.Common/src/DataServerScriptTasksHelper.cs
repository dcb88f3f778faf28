/*
 * Turns a global task listing in XML into a dictionary that maps each task path to its task name.
 * Any input it cannot use gives back an empty dictionary instead of throwing: null or empty text,
 * a root that is not named MoxieGlobalTasks or has no child elements, a missing Tasks element, or
 * any parse error.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltemex.Tasks.Common
{
    public static class DataServerScriptTasksHelper
    {
        #region ***** Public Methods *****

        public static Dictionary<string, string> LoadGlobalTaskListFromXml(string xmlData)
        {
            // Keys compare without case, so "A|B" and "a|b" count as the same path; the
            // ContainsKey check in RemoveMissingScriptTasks depends on this.
            Dictionary<string, string> xmlTasks = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (String.IsNullOrEmpty(xmlData))
                return xmlTasks;

            try
            {
                XElement tasksConfig = XElement.Parse(xmlData);
                // Example: a root of <moxieglobaltasks> passes because the name match ignores
                // case, while a root that has no child elements is rejected here.
                if ((tasksConfig.HasElements) &&
                    (String.Compare(tasksConfig.Name.ToString(), "MoxieGlobalTasks", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    XElement tasksElement = tasksConfig.Element("Tasks");
                    if (tasksElement != null)
                    {
                        foreach (XElement taskElement in tasksElement.Elements())
                        {
                            // Check for the element node tasks data: "<Task Path="" Name="" 
                            if (taskElement.HasAttributes)
                            {
                                // Retrieve the name value pair: Key/Value.
                                string taskPath = string.Empty;
                                string taskName = string.Empty;

                                XAttribute taskAttribute = taskElement.Attribute("Path");
                                if (taskAttribute != null)
                                {
                                    taskPath = taskAttribute.Value;

                                    // Name is read only when Path exists, so an element with a
                                    // Name but no Path is skipped, and a Path with no Name maps to
                                    // an empty string.
                                    taskAttribute = taskElement.Attribute("Name");
                                    if (taskAttribute != null)
                                    {
                                        taskName = taskAttribute.Value;
                                    }
                                }

                                if (!string.IsNullOrEmpty(taskPath))
                                {
                                    // A repeated path, compared without case, makes Add throw; the
                                    // catch below swallows it, so only the entries added before it
                                    // are returned.
                                    xmlTasks.Add(taskPath, taskName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any error ignore this whole script/event//task.
                // The Daltemex Server TaskProcess has enough error checking and generation
                // to handle this script only by failing to load it.
            }

            return xmlTasks;
        }

        #endregion
    }
}
