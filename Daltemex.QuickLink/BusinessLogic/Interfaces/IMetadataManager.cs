using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The metadata of content items, kept as XML.
    /// </summary>
    public interface IMetadataManager
    {
        bool TryEncode(IEnumerable<MetadataField> metadataFields, out string metadataXml);

        /// <summary>False with no fields when the text is no metadata XML.</summary>
        bool TryDecode(string metadataXml, out IEnumerable<MetadataField> metadataFields);
    }
}
