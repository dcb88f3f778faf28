using System;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;

using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Validates a whole binding group. It finds the task definition, source folder and destination
    /// server among the group's items, then either hands off to a path rule chosen by task type or
    /// checks that both pending paths are non-empty.
    /// </summary>
    public class TaskDefinitionValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult vr = ValidationResult.ValidResult;
            BindingGroup gr = value as BindingGroup;
            SyncTaskDefinitionCore def = null;
            FileSystemFolder src = null;
            SourceDataServer dest = null;

            if (gr == null)
            {
                return new ValidationResult(false, "Internal Error.");
            }

            // Items are matched by runtime type, so if the group holds two items of the same type,
            // the later one is kept.
            foreach (object o in gr.Items)
            {
                if (o is SyncTaskDefinitionCore)
                {
                    def = o as SyncTaskDefinitionCore;
                }
                if (o is FileSystemFolder)
                {
                    src = o as FileSystemFolder;
                }
                if (o is SourceDataServer)
                {
                    dest = o as SourceDataServer;
                }
                    
            }

            // If any of the three items is missing, the group was not built as expected, so
            // validation fails here instead of dereferencing null below.
            if (gr == null || def == null || src == null || dest == null)
            {
                return new ValidationResult(false, "Internal Error.");
            }

            object bindingValue;
            // If the lookup fails, bindingValue stays null, the type test fails, and the generic
            // path checks below run instead.
            gr.TryGetValue(def, "SyncTaskType", out bindingValue);
            if (bindingValue is TaskType)
            {
                // A task type ends the method here. The delegated rule checks the definition's
                // current source path, and the binding group's pending Path values below are not
                // examined.
                return new DsToFileSystemPathValidationRule() { SyncTaskType = (TaskType)bindingValue }.Validate(def.SourceFileSystem.Path, cultureInfo);
            }

            if (!gr.TryGetValue(src, "Path", out bindingValue))
            {
                return new ValidationResult(false, "Unable to retrieve Path from BindingGroup.");
            }
            // A missing or non-string value becomes null here and is then rejected by the
            // emptiness check.
            string pathSource = bindingValue as string;
            if (!gr.TryGetValue(dest, "Path", out bindingValue))
            {
                return new ValidationResult(false, "Unable to retrieve TargetFolderFullPath from BindingGroup.");
            }
            string pathTarget = bindingValue as string;

            if (string.IsNullOrEmpty(pathSource) || string.IsNullOrEmpty(pathTarget))
            {
                return new ValidationResult(false, "Invalid source or target definition.");
            }

            return vr;            
        }
    }

    public class TaskNameValidationRule : ValidationRule
    {
        public SyncServiceInstanceClientDataModel Model { get; set; }
        /// <summary>
        /// Identifies the task being edited and is passed to the uniqueness check alongside the
        /// name.
        /// </summary>
        public Guid TaskId { get; set; }
        
        /// <summary>
        /// An empty or null name always fails, and the uniqueness check runs only when a Model has
        /// been supplied.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string name = value as string;
            if (String.IsNullOrEmpty(name))
            {                
                return new ValidationResult(false, Properties.Resources.InvalidTaskNameEmpty);
            }
            if(Model==null)
            {                
                return ValidationResult.ValidResult;
            }
            // If we find a task with the same name but a different ID, the new name should be invalid.
            if(!Model.IsTaskNameUnique(name, TaskId))
            {                
                return new ValidationResult(false, Properties.Resources.InvalidTaskNameDuplicate);
            }
            return ValidationResult.ValidResult;
        }
    }
}
