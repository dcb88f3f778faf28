/*
 * Converts between breadcrumb text paths and trails of backbone data objects. HandleConvertItem
 * answers a Breadcrumb conversion event. For string targets it writes an item's path from GetPath.
 * For tree-node targets it builds a trail with GetTrail, which tokenizes the path and resolves
 * each growing prefix through the connection. A cell offset format stored on the breadcrumb
 * changes how cell and range paths are written.
 */
using QuaneniaSoftware.Windows.Controls.Navigation;
using Daltemex.Controls;
using Daltemex.Data;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Controls;

namespace Daltemex.Controls.BreadcrumbBar
{
    public static class NavbarHelper
    {
        public static void HandleConvertItem(object sender, BreadcrumbConvertItemEventArgs e, BackboneConnection connection)
        {
            Breadcrumb bar = sender as Breadcrumb;
            // While editing, a path counts as incomplete if it is empty, ends in '|', fails to
            // resolve or throws, names an invalid cell, or is a non-cell pointer whose full path
            // contains '!'. The handler then returns with nothing changed unless e.Item gives it
            // something to convert.
            if (bar.IsEditing)
            {
                var valid = false;
                try
                {
                    var ptr = connection.ResolvePointer(e.Path);

                    if (ptr == null)
                    {
                        valid = false;
                    }
                    else if (ptr is BackboneDataCellPointer)
                    {
                        valid = (ptr as BackboneDataCellPointer).CellLocation.IsValid;
                    }
                    else
                    {
                        valid = true;
                        if (ptr.FullPath.Contains("!"))
                            valid = false;
                    }
                }
                catch
                {
                    valid = false;
                }

                if (string.IsNullOrEmpty(e.Path) || e.Path[e.Path.Length - 1] == '|' || !valid)
                {
                    if (e.Item == null)
                    {
                        return;
                    }
                }
            }

            // A null or empty offset makes GetPath fall back to plain full paths for cells and
            // ranges.
            string offset = (string)(sender as Breadcrumb).GetValue(BreadcrumbWrapper.CellOffsetValueProperty);

            if (e.TargetType == BreadcrumbConvertItemTargetType.String)
            {
                var item = e.Item;

                // Without an explicit item, the deepest trail node supplies the path.
                if (item == null && e.Trail != null && e.Trail.Count > 0) item = e.Trail[e.Trail.Count - 1];

                e.Path = GetPath(item, offset, connection);
            }
            else if (e.TargetType == BreadcrumbConvertItemTargetType.TreeNode)
            {
                IList trail = null;

                if (e.Path != null)
                {
                    trail = GetTrail(e.RootItem, e.Path, connection);
                }
                else if (e.Item != null)
                {

                    trail = GetTrail(e.RootItem, e.Item, connection, offset);
                    e.Path = GetPath(e.Item, offset, connection);
                }

                // Trail is null only when e.Path and e.Item are both null; the user sees an error
                // and e.Trail keeps its old value.
                if (trail == null)
                {
                    ReportError("The specified path could not be found.");
                    return;
                }

                e.Trail = trail;
            }
            else
                throw new NotImplementedException("Unsupported Breadcrumb target type");
        }

        /// <summary>
        /// Starts the list with rootItem, then adds the object for each resolvable token prefix. A
        /// three-token path resolves the first token, then the first two, then all three, giving up
        /// to four entries. Prefixes that resolve to null or to other pointer types are skipped, so
        /// the list can be shorter.
        /// </summary>
        public static IList GetTrail(object rootItem, string path, BackboneConnection connection)
        {
            if (rootItem is BackboneDataFolder)
            {
                var root = rootItem as BackboneDataFolder;

                // A path equal to the root folder's full path yields just the root, without
                // tokenizing.
                if (string.Compare(root.Pointer.FullPath, path) == 0) // Root node
                {
                    var list = new List<object>();
                    list.Add(rootItem);
                    return list;
                }
            }

            // parse id path
            path = path.Replace("^", "");
            var tokens = LocatorTokenizer.Parse(path);
            var trail = new List<object>(tokens.Count + 1);
            trail.Add(rootItem);
            for (int i = 1; i <= tokens.Count; i++)
            {
                var ptr = connection.ResolveTokens(tokens, i);

                if (ptr != null && ptr.Type == PointerType.Folder)
                    trail.Add(connection.GetFolder(ptr));
                else if (ptr != null)
                {
                    if (ptr.Type == PointerType.VirtualItem || ptr.Type == PointerType.Element || ptr.Type == PointerType.ElementVariant || ptr.Type == PointerType.Item)
                        trail.Add(connection[ptr]);
                }
            }

            return trail;
        }

        public static IList GetTrail(object rootItem, object item, BackboneConnection connection, string offset)
        {
            // An item that GetPath does not recognize becomes an empty path before tokenizing.
            return GetTrail(rootItem, GetPath(item, offset, connection), connection);
        }

        /// <summary>
        /// Cells and sheet ranges with an offset format give the pointer's Path plus the offset
        /// text from CellOffsetFormatter instead of FullPath. Unsupported types and null give an
        /// empty string.
        /// </summary>
        private static string GetPath(object item, string offset, BackboneConnection connection)
        {
            if (item is BackboneDataFolder)
            {
                return ((BackboneDataFolder)item).Pointer.FullPath;
            }

            if (item is BackboneDataItem)
            {
                return ((BackboneDataItem)item).Pointer.FullPath;
            }

            if (item is BackboneDataCell)
            {
                if (string.IsNullOrEmpty(offset))
                    return ((BackboneDataCell)item).Pointer.FullPath;

                CellOffsetFormatter formatter = new CellOffsetFormatter(connection == null ? null : connection.LocalServer);
                string text = formatter.Convert(item, typeof(string), offset, System.Globalization.CultureInfo.CurrentCulture) as string;
                return ((BackboneDataCell)item).Pointer.Path + text;
            }

            if (item is BackboneDataSheetRange)
            {
                if (string.IsNullOrEmpty(offset))
                    return ((BackboneDataSheetRange)item).Pointer.FullPath;

                CellOffsetFormatter formatter = new CellOffsetFormatter(connection == null ? null : connection.LocalServer);
                string text = formatter.Convert(item, typeof(string), offset, System.Globalization.CultureInfo.CurrentCulture) as string;
                return ((BackboneDataSheetRange)item).Pointer.Path + text;
            }

            if (item is MetaDataField)
            {
                return ((MetaDataField)item).Pointer.FullPath;
            }

            return string.Empty;
        }

        private static void ReportError(string text)
        {
            MessageBox.Show(text, "Navigation", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
