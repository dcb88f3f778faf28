/*
 * Produces a name that does not yet occur among a backbone folder's subfolders and items by
 * appending a number to a default name. GetNewName collects the existing names that start with the
 * default and lets GenerateNameWithSpace pick a suffix in the form 'name N'. The obsolete
 * GetNewFolderName and GetNewItemName each check only subfolders or only items and use the form
 * 'name(N)', which GenerateName derives from the longest existing name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daltemex.Data;

namespace Daltemex.DataManager
{
    public static class NameGenerator
    {
        private static Char space = ' ';

        /// <summary>
        /// Yields '{0} {1}'. Static initializers run in textual order, so space must stay declared
        /// above this field, or it would still be '\0' here.
        /// </summary>
        private static string _FormatName = "{0}" + space + "{1}";

        public static string GetNewName(BackboneDataFolder parentFolder, string defaultName)
        {
            if (parentFolder == null)
            {
                throw new ArgumentNullException("parent folder");
            }
            if (String.IsNullOrEmpty(defaultName))
            {
                throw new ArgumentNullException("default folder name is null or empty");
            }
            // An empty folder needs no scan, e.g. the default 'New Folder' gives 'New Folder 1'.
            if(parentFolder.Children.Count == 0 && parentFolder.Items.Count ==0)
            {
                return String.Format(_FormatName, defaultName, "1");
            }
            // StartsWith is case-sensitive here, so names that differ from the default only in
            // case are not considered.
            IEnumerable<String> folderQuery =
                from folder in parentFolder.Children
                where folder.Name.StartsWith(defaultName)
                select folder.Name;

            IEnumerable<String> itemQuery =
                from folder in parentFolder.Items
                where folder.Name.StartsWith(defaultName)
                select folder.Name;

            List<String> nameList = new List<string>();
            foreach (String name in folderQuery)
            {
                nameList.Add(name);
            }
            foreach (String name in itemQuery)
            {
                nameList.Add(name);
            }
            // No existing name shares the prefix, so numbering starts at 1.
            if (nameList.Count == 0)
            {
                return String.Format(_FormatName, defaultName, "1");
            }
            return GenerateNameWithSpace(nameList, defaultName);
        }

        private static String GenerateNameWithSpace(List<String> list, String prefixString)
        {
            int highestSuffix = 0;
            // Names equal to the prefix are skipped; for longer names, the text after the prefix
            // and one separator character is parsed as the suffix.
            int stringIndex = prefixString.Length;
            foreach (String name in list)
            {
                if (stringIndex != name.Length)
                {
                    int numResult =0;
                    // A suffix that is not an integer, as in 'Doc copy', fails TryParse and the
                    // name is ignored.
                    String numLocation = name.Substring(stringIndex + 1);

                    // Example with prefix 'Doc' and names 'Doc 1' and 'Doc 2': 'Doc 1' sets
                    // highest to 1 and 'Doc 2' exists, so the scan goes on; 'Doc 2' sets highest
                    // to 2 and 'Doc 3' is absent, so the loop stops and 'Doc 3' is returned.
                    bool isValid = int.TryParse(numLocation, out numResult);
                    if (isValid == true)
                    {
                        if (numResult > highestSuffix)
                        {
                            highestSuffix = numResult;
                        }
                        // The scan stops early once highestSuffix+1 is free in the list, so later
                        // larger suffixes may not be checked.
                        if (!list.Contains(String.Format(_FormatName, prefixString, highestSuffix + 1)))
                            break;
                    }
                }
            }
            highestSuffix++;
            return String.Format(_FormatName, prefixString, highestSuffix);
        }

        /// <summary>
        /// Provides a unique name based on default name
        /// </summary>
        /// <param name="bkbFolder">the parent folder</param>
        /// <param name="defaultName">default name</param>
        [Obsolete]
        public static String GetNewFolderName(BackboneDataFolder bkbFolder, String defaultName)
        {
            if (bkbFolder == null)
            {
                throw new ArgumentNullException("parent folder");
            }
            if (String.IsNullOrEmpty(defaultName))
            {
                throw new ArgumentNullException("default folder name is null or empty");
            }
            // Only subfolders are checked; items with the same name are not considered.
            ReadOnlyObservableCollection<BackboneDataFolder> folderCollection = bkbFolder.Children;
            if (folderCollection.Count == 0)
            {
                return String.Format("{0}({1})", defaultName, "1");
            }
            var folderQuery =
                from folder in folderCollection
                where folder.Name.StartsWith(defaultName)
                select new { folder.Name };
           
            List<String> list = new List<string>();
            foreach (var folder in folderQuery)
            {
                list.Add(folder.Name);
            }
            if (list.Count == 0)
            {
                return String.Format("{0}({1})", defaultName, "1");
            }
            return GenerateName(list, defaultName);
        }
        /// <summary>
        /// Provides a unique Item name based on default name
        /// </summary>
        /// <param name="bkbFolder">the parent folder</param>
        /// <param name="defaultName">default name</param>
        [Obsolete]
        public static String GetNewItemName(BackboneDataFolder bkbFolder, String defaultName)
        {
            if (bkbFolder == null)
            {
                throw new ArgumentNullException("parent folder");
            }
            if (String.IsNullOrEmpty(defaultName))
            {
                throw new ArgumentNullException("default folder name is null or empty");
            }
            // Only items are checked; subfolders are not considered.
            ReadOnlyObservableCollection<BackboneDataItem> itemCollection = bkbFolder.Items;
            if (itemCollection.Count == 0)
            {
                return String.Format("{0}({1})", defaultName, "1");
            }
            var folderQuery =
                from folder in itemCollection
                where folder.Name.StartsWith(defaultName)
                select new { folder.Name };
           
            List<String> list = new List<string>();
            foreach (var folder in folderQuery)
            {
                list.Add(folder.Name);
            }
            if (list.Count == 0)
            {
                return String.Format("{0}({1})", defaultName, "1");
            }
            return GenerateName(list, defaultName);
        }

        [Obsolete]
        private static String GenerateName(List<String> list, String prefixString)
        {
            String newName;
            String lastElement;
            FileNameComparer sorter = new FileNameComparer();
            // Length-first order makes the highest number sort last, e.g. 'Folder(9)' comes before
            // 'Folder(10)', which plain alphabetic order would reverse.
            list.Sort(sorter);
            lastElement = list[list.Count - 1];
            if (String.IsNullOrEmpty(lastElement))
            {
                return String.Format("{0}({1})", prefixString, "1");
            }
            int leftPar = lastElement.LastIndexOf("(");
            int rightPar = lastElement.LastIndexOf(")");
            int number = -1;
            // A last name that does not end in ')' or has no '(' gets '(1)' appended to the whole
            // name, e.g. 'Folder' becomes 'Folder(1)'.
            if (rightPar != (lastElement.Length - 1) || leftPar == -1)
            {
                return String.Format("{0}({1})", lastElement, "1");
            }
            // The text between the last '(' and the final ')' is the number, and the text before
            // '(' is the base, e.g. 'Folder(2)' gives 2 and 'Folder', which leads to 'Folder(3)'.
            String numberString = lastElement.Substring(leftPar+1, rightPar-leftPar-1);
            String nameString = lastElement.Substring(0, leftPar);
            try
            {
                number = Convert.ToInt32(numberString);
            }
            catch(Exception)
            { }
            // A non-numeric part, as in 'Folder(a)', leaves number at -1, so '(1)' is appended to
            // the whole name, giving 'Folder(a)(1)'.
            if (number != -1)
            {
                number++;
                newName = String.Format("{0}({1})", nameString, number);
            }
            else
            {
                newName = String.Format("{0}({1})", lastElement, "1");
            }
            return newName;
        }
    }
}
