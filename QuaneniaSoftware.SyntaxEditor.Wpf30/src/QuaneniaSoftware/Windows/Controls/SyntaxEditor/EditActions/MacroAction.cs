/*
 * Holds an ordered list of edit actions and replays them in sequence on a view. Add rejects any
 * action whose CanRecordInMacro is false, which includes MacroAction itself, so macros never nest.
 * WriteToXml emits one child element per action, holding the action's assembly simple name and
 * type full name, and lets the action write its own content. ReadFromXml reverses this: it
 * resolves each type, creates it through its parameterless constructor, lets it read itself, and
 * appends it through Add.
 */
using QuaneniaSoftware.Products.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class MacroAction : EditActionBase, IEnumerable<IEditAction>, IEnumerable
    {
        /// <summary>
        /// Recorded actions in playback order. Add is the only member that appends, and nothing
        /// removes entries.
        /// </summary>
        private List<IEditAction> actions = new List<IEditAction>();
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.actions.GetEnumerator();
        }
        /// <summary>
        /// A rejected action throws ArgumentException rather than being skipped. This holds for
        /// actions read back by ReadFromXml as well.
        /// </summary>
        public void Add(IEditAction action)
        {
            if (!action.CanRecordInMacro)
            {
                throw new ArgumentException(SR.GetString(SRName.ExEditActionCannotRecord));
            }
            this.actions.Add(action);
        }
        public override bool CanRecordInMacro
        {
            get
            {
                return false;
            }
        }
        public int Count
        {
            get
            {
                return this.actions.Count;
            }
        }
        /// <summary>
        /// Actions run in list order, each through view.ExecuteEditAction rather than through its
        /// own Execute. An empty macro does nothing.
        /// </summary>
        public override void Execute(IEditorView view)
        {
            using (List<IEditAction>.Enumerator enumerator = this.actions.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IEditAction current = enumerator.Current;
                    view.ExecuteEditAction(current);
                }
            }
        }
        public IEnumerator<IEditAction> GetEnumerator()
        {
            return this.actions.GetEnumerator();
        }
        /// <summary>
        /// The first Read moves to the container node; if that node is an empty element, there are
        /// no actions. Otherwise its depth is saved, and nodes are consumed until one appears at
        /// that depth or shallower, or the stream ends.
        /// </summary>
        public override void ReadFromXml(XmlReader reader)
        {
            reader.Read();
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.Depth <= depth)
                {
                    return;
                }
                XmlNodeType nodeType = reader.NodeType;
                if (nodeType == XmlNodeType.Element && reader.Name == "")
                {
                    string attribute = reader.GetAttribute("");
                    string attribute2 = reader.GetAttribute("");
                    // Joins the two attribute values, the second read placed first, into the "{0},
                    // {1}" form passed to DispatcherHelper.ResolveType. A type that does not
                    // resolve, or whose instance is not an IEditAction, is skipped silently.
                    Type type = DispatcherHelper.ResolveType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", new object[]
                    {
                        attribute2, 
                        attribute
                    }));
                    if (type != null)
                    {
                        IEditAction editAction = Activator.CreateInstance(type) as IEditAction;
                        if (editAction != null)
                        {
                            editAction.ReadFromXml(reader);
                            this.Add(editAction);
                        }
                    }
                }
                reader.Read();
            }
        }
        public override void WriteToXml(XmlWriter writer)
        {
            writer.WriteStartElement("");
            using (IEnumerator<IEditAction> enumerator = this.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IEditAction current = enumerator.Current;
                    writer.WriteStartElement("");
                    // Keeps only the assembly simple name by cutting the full name at its first
                    // comma. Example: "Lib, Culture=neutral" becomes "Lib". A name without a comma
                    // is written whole.
                    string text = current.GetType().Assembly.FullName;
                    int commaIndex = text.IndexOf(',');
                    if (commaIndex > 0)
                    {
                        text = text.Substring(0, commaIndex);
                    }
                    writer.WriteAttributeString("", text);
                    writer.WriteAttributeString("", current.GetType().FullName);
                    // Each action writes its own attributes and content inside its wrapper element
                    // before that element is closed.
                    current.WriteToXml(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Indexes outside 0 to Count - 1 throw as the underlying List does.
        /// </summary>
        public IEditAction this[int index]
        {
            get
            {
                return this.actions[index];
            }
        }
    }
}
