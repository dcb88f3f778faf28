/*
 * Holds one item/value string pair, which DedicatedCommandInfo writes and reads as two consecutive
 * strings.
 */
namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedCommandData : IDedicatedCommandData
    {
        private string _Item;
        private string _Value;

        public string Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public DedicatedCommandData()
        {
            _Item =  string.Empty;
            _Value = string.Empty;
        }

        /// <summary>
        /// Stores the arguments as given. A null is kept and becomes an empty string only when
        /// written.
        /// </summary>
        public DedicatedCommandData(string item, string value)
        {
            _Item =  item;
            _Value = value;            
        }

        
    }
}
