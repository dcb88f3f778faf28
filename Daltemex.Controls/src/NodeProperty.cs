/*
 * A name and value pair for a node, rendered as "Name: Value" in text.
 */
namespace Daltemex.Controls
{
    public class NodeProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public override string  ToString()
        {
            return this.Name + ": " + this.Value;
        }
    }
}
