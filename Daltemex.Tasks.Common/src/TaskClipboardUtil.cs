using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using Daltemex.Controls;

namespace Daltemex.Tasks.Common
{
    public static class TaskClipboardUtil
    {
        #region ***** Public Methods *****

        public static void CopySelectedTasksToClipboard(ObservableCollection<DataGridColumn> columns, List<ScriptTask> selectedTasks)
        {
            // An empty task list still copies a header row, as long as columns were given.
            if ((selectedTasks == null) || (columns == null))
                return;

            // Sort the column list using the DataGrid display order- so the text layout resembles
            // the on-screen appearance- whatever order that is.
            SortableObservableCollection<DataGridColumn> sortedColumns = new SortableObservableCollection<DataGridColumn>(columns);
            IComparer<DataGridColumn> dataGridColumnComparer = new SortDataGridColumnClass<DataGridColumn>();
            // Sorts a copy, so the grid's own column collection keeps its order.
            sortedColumns.Sort(dataGridColumnComparer);

            StringBuilder sbTasks = new StringBuilder();

            // Append the column header names.
            foreach (DataGridColumn column in sortedColumns)
            {
                // Hidden columns are left out of both the header row and the data rows, so the tab
                // positions line up.
                if (column.Visibility == Visibility.Visible)
                {
                    string columnHeader = GetTasksHeaderName(column.Header);
                    if (sbTasks.Length == 0)
                    {
                        sbTasks.Append(columnHeader);
                    }
                    else
                    {
                        sbTasks.Append("\t" + columnHeader);
                    }
                }
            }

            // Add a blank line.
            sbTasks.AppendLine();

            // Append each tasks output.
            foreach (ScriptTask task in selectedTasks)
            {
                // Append the header column information.
                bool firstRow = true;
                foreach (DataGridColumn column in sortedColumns)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        // Each cell's text comes from GetTaskData, which casts the column header
                        // to TaskColumnsEnum. A header that is not that enum gives an empty cell.
                        object taskValue = GetTaskData(task, column.Header);
                        if (firstRow)
                        {
                            sbTasks.Append(taskValue);
                            firstRow = false;
                        }
                        else
                        {
                            sbTasks.Append("\t" + taskValue);
                        }
                    }
                }

                // Add a blank line.
                sbTasks.AppendLine();
            }

            try
            {
                // Clipboard access can fail when another process holds it open. The copy is then
                // silently dropped.
                Clipboard.SetText(sbTasks.ToString());
            }
            catch (System.Exception)
            { }
        }

        #endregion

        #region ***** Private Methods *****

        /// <summary>
        /// Retrieves and converts the tasks enum 'key' member to a string that it stores in the clipboard.
        /// </summary>
        /// <param name="task"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static object GetTaskData(ScriptTask task, object key)
        {
            // Headers that are not boxed TaskColumnsEnum values give an empty string. An enum
            // value with no case below passes a null value to the converter.
            if (!(key is TaskColumnsEnum))
                return string.Empty;
            TaskColumnsEnum column = (TaskColumnsEnum)key;

            object taskValue = null;
            switch (column)
            {
                case TaskColumnsEnum.ActiveState:
                    taskValue = task.ActiveState;
                    break;

                case TaskColumnsEnum.TaskCurrentStatus:
                    taskValue = task.TaskCurrentStatus;
                    break;

                case TaskColumnsEnum.AllDay:
                    taskValue = task.AllDay;
                    break;

                case TaskColumnsEnum.Days:
                    taskValue = task.Days;
                    break;

                case TaskColumnsEnum.EndTime:
                    taskValue = task.EndTime;
                    break;

                case TaskColumnsEnum.Interval:
                    taskValue = task.Interval;
                    break;

                case TaskColumnsEnum.RunMode:
                    taskValue = task.RunMode;
                    break;

                case TaskColumnsEnum.ScriptName:
                    taskValue = task.ScriptName;
                    break;

                case TaskColumnsEnum.StartTime:
                    taskValue = task.StartTime;
                    break;

                case TaskColumnsEnum.TaskName:
                    taskValue = task.TaskName;
                    break;

                case TaskColumnsEnum.TaskPath:
                    taskValue = task.TaskPath;
                    break;
            }

            // Store the Enum value converted using the converter.
            return TaskColumnValueConverter.ValueToString(column, taskValue);
        }

        /// <summary>
        /// Pay attention to the Tasks view headers- they differ and need
        /// to be either localized, or retrieved locally because some of the text
        /// differs.
        /// 
        /// DataGrid Event columns are ID numbers instead of text, and Tasks items are represented by instances of an object.
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        private static string GetTasksHeaderName(object header)
        {
            // A LocalizedItem header uses its own text. Any other header is assumed to be a
            // TaskColumnsEnum and will throw on the cast if it is not.
            LocalizedItem item  = header as LocalizedItem;
            if (item != null)
            {   // Localized using a resource string.
                return item.ToString();
            }

            TaskColumnsEnum taskColumn = (TaskColumnsEnum) header;
            return LocalizedTaskColumnEnumConverter.ToString(taskColumn);
        }

        #endregion
    }
}
