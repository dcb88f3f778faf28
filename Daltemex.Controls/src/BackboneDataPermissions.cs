/*
 * Answers permission questions for items that carry system metadata by reading one flags value,
 * stored under the "AccessAttributes" key, and testing bits in it. Every check goes through
 * GetAccessAtributes, which turns a null item, a missing or null entry, or a value that cannot be
 * cast into None. An item without the entry is therefore treated as having no rights.
 * ApplyAllPermissions writes that entry with full access. Each list overload applies its
 * single-item check to every non-null element and stops at the first denial.
 */
namespace Daltemex.Controls
{
    using System.Collections.Generic;

    using Daltemex.Common;
    using Daltemex.Data;

    public static class BackboneDataPermissions
    {
        /// <summary>
        /// Key in SystemMetadata under which the access flags are stored; it is public so other
        /// code reads and writes the same entry.
        /// </summary>
        public const string AccessAttributesAccessorName = "AccessAttributes";

        private const AccessAttributes ChangeMetadataRights = AccessAttributes.ChangeMetadata;
        private const AccessAttributes NewItemRights = AccessAttributes.CanAddItems;

        /// <summary>
        /// Gives the item full access. The ContainsKey branch overwrites an existing entry through
        /// the indexer, and a new key goes through Add.
        /// </summary>
        public static void ApplyAllPermissions(ISupportsMetadata item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("Item is null");
            }

            var metadata = new MetaDataField(AccessAttributesAccessorName, AccessAttributes.AllAccess, BackboneDataType.AccessAttributesDataType);
            if (item.SystemMetadata.ContainsKey(AccessAttributesAccessorName))
            {
                item.SystemMetadata[AccessAttributesAccessorName] = metadata;
            }
            else
            {
                item.SystemMetadata.Add(AccessAttributesAccessorName, metadata);
            }
        }

        /// <summary>
        /// True when all ChangeMetadata bits are present, whatever other bits are also set. A null
        /// item reads as None.
        /// </summary>
        public static bool IsChangeMetadataPermitted(ISupportsMetadata item)
        {
            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            if ((currentRights == ChangeMetadataRights) ||
                ((currentRights & ChangeMetadataRights) == ChangeMetadataRights))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null list is denied, but null elements are skipped, so an empty list or one holding
        /// only nulls is permitted.
        /// </summary>
        public static bool IsChangeMetadataPermitted(List<ISupportsMetadata> items)
        {
            if (items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!IsChangeMetadataPermitted(item))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as the other list checks: a null list gives false, null elements are ignored
        /// and an empty list gives true.
        /// </summary>
        public static bool IsCopyPermitted(List<ISupportsMetadata> items)
        {
            if (items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!IsCopyPermitted(item))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copy needs the Read bit. The explicit cases return early for common combinations, and
        /// any other value passes if Read is among its bits; Read | Rename, for example, passes.
        /// </summary>
        public static bool IsCopyPermitted(ISupportsMetadata item)
        {
            if (item == null)
            {
                return false;
            }

            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            switch (currentRights)
            {
                case AccessAttributes.Read:
                case AccessAttributes.Read | AccessAttributes.Execute:
                case AccessAttributes.AllAccess:
                    return true;

                default:
                    if ((currentRights & AccessAttributes.Read) == AccessAttributes.Read)
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }

        public static bool IsCutPermitted(List<ISupportsMetadata> items)
        {
            if (items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!IsCutPermitted(item))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Cut needs both the Read and Execute bits, not just Read as copy does. A null item is not
        /// rejected up front; it reads as None.
        /// </summary>
        public static bool IsCutPermitted(ISupportsMetadata item)
        {
            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            switch (currentRights)
            {
                case AccessAttributes.Read | AccessAttributes.Execute:
                case AccessAttributes.AllAccess:
                    return true;

                default:
                    if ((currentRights & (AccessAttributes.Read | AccessAttributes.Execute)) == (AccessAttributes.Read | AccessAttributes.Execute))
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Delete is allowed by the WriteOrCreate bits. There is also an exception for folders in
        /// the network tree whose direct parent is a Computers or Software folder.
        /// </summary>
        public static bool IsDeletePermitted(ISupportsMetadata item)
        {
            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            if ((currentRights == AccessAttributes.WriteOrCreate) || ((currentRights & AccessAttributes.WriteOrCreate) == AccessAttributes.WriteOrCreate))
            {
                return true;
            }

            if (item is BackboneDataFolder)
            {
                var folder = item as BackboneDataFolder;
                var strFullpath = folder.Pointer.FullPath;

                // For "||Network|Computers|HostA" the parent becomes "||Network|Computers", which
                // ends with "|Computers", so the folder may be deleted even without write rights.
                // Only the last segment is cut, so "||Network|Computers|HostA|X" does not qualify.
                if (strFullpath.StartsWith("||Network", System.StringComparison.OrdinalIgnoreCase))
                {
                    var strParentfolder = strFullpath.Substring(0, strFullpath.LastIndexOf("|", System.StringComparison.Ordinal));

                    if (strParentfolder.EndsWith("|Computers") || strParentfolder.EndsWith("|Software"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool IsDeletePermitted(List<ISupportsMetadata> items)
        {
            if (items == null)
            {
                return false;
            }

            foreach (var item in items)
            {
                if (item != null)
                {
                    if (!IsDeletePermitted(item))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Visible means the object carries metadata and has any access value other than None.
        /// Plain objects and items lacking the entry are hidden.
        /// </summary>
        public static bool IsItemVisible(object item)
        {
            if (item == null)
            {
                return false;
            }

            var backboneitem = item as ISupportsMetadata;
            if (backboneitem == null)
            {
                return false;
            }

            AccessAttributes accessAttributes;
            GetAccessAtributes(backboneitem, out accessAttributes);

            if (accessAttributes == AccessAttributes.None)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adding needs all CanAddItems bits, and AllAccess is accepted by its own case.
        /// IsPastePermitted uses this same rule.
        /// </summary>
        public static bool IsNewItemPermitted(ISupportsMetadata item)
        {
            if (item == null)
            {
                return false;
            }

            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            switch (currentRights)
            {
                case NewItemRights:
                case AccessAttributes.AllAccess:
                    return true;

                default:
                    if ((currentRights & NewItemRights) == NewItemRights)
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }

        public static bool IsPastePermitted(ISupportsMetadata item)
        {
            return IsNewItemPermitted(item);
        }

        /// <summary>
        /// Rename needs all Rename bits; a null item reads as None.
        /// </summary>
        public static bool IsRenamePermitted(ISupportsMetadata item)
        {
            AccessAttributes currentRights;
            GetAccessAtributes(item, out currentRights);

            if ((currentRights == (AccessAttributes.Rename)) || ((currentRights & (AccessAttributes.Rename)) == (AccessAttributes.Rename)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The only place where the access value is read. A null item, a missing key or a null
        /// field all yield None.
        /// </summary>
        private static void GetAccessAtributes(ISupportsMetadata item, out AccessAttributes accessAttributes)
        {
            if (item == null)
            {
                accessAttributes = AccessAttributes.None;
                return;
            }

            MetaDataField accessField;

            if (item != null && item.SystemMetadata.TryGetValue(AccessAttributesAccessorName, out accessField) && accessField != null)
            {
                try
                {
                    // A stored value that cannot be cast to AccessAttributes throws here, and the
                    // catch turns it into None instead of passing the exception to the permission
                    // check.
                    accessAttributes = (AccessAttributes)accessField.Value;
                }
                catch
                {
                    accessAttributes = AccessAttributes.None;
                }
            }
            else
            {
                accessAttributes = AccessAttributes.None;
            }
        }
    }
}
