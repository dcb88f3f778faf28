/*
 * Marks a property that FolderWrapper fills with the item of this name in its wrapped folder,
 * found or created; FolderWrapper reads only ItemName.
 */
using System;

namespace Daltemex.Script.Helpers
{
    public class ChildItemAttribute : Attribute
    {
        public string ItemName { get; private set; }
        public string DefaultValue { get; private set; }
        public string BackboneDataType { get; private set; }

        /// <summary>
        /// The only public constructor, so any use of this attribute in code leaves DefaultValue
        /// and BackboneDataType null.
        /// </summary>
        public ChildItemAttribute(string itemName):
            this(itemName, null, null)
        {
        }

        private ChildItemAttribute(string itemName, string backboneDataType):
            this(itemName, null, backboneDataType)
        {
        }

        private ChildItemAttribute(string itemName,string backboneDataType, string defaultValue)
        {
            ItemName = itemName;
            DefaultValue = defaultValue;
            BackboneDataType = backboneDataType;
        }
    }
}
