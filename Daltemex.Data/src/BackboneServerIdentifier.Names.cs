namespace Daltemex.Data
{
    public partial class BackboneServerIdentifier
    {
        /// <summary>The machine the data server runs on (its name).</summary>
        public string ComputerName
        {
            get { return Name; }
        }

        /// <summary>The data server's application on that machine (its queue).</summary>
        public string ApplicationName
        {
            get { return QueueName; }
        }
    }
}
