using System.Xml.Linq;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// The data of a command to a Sync Service: &lt;SyncCommand Command TaskId DataItem&gt; holding the task's definition,
    /// so the service knows the task even before it read the task's data item.
    /// </summary>
    public static class SyncCommandEncoder
    {
        public static string Encode(SyncDSRoutedCommand command, SyncTaskItem task)
        {
            return new XElement("SyncCommand", new XAttribute("Command", command.ToString()), new XAttribute("TaskId", task.Id),
                new XAttribute("DataItem", task.DataStore == null ? string.Empty : task.DataStore.Name),
                XElement.Parse(task.GenerateXml(task))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
