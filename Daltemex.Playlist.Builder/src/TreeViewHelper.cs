using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Syncfusion.Windows.Tools.Controls;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// All routines only see items whose containers WPF has already generated, so unrealized or
    /// virtualized items count as not found.
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// Check whether all the sub items are expanded.
        /// </summary>
        /// <returns>If all items are expanded true is returned else flase is returned.</returns>
        public static bool AreAllExpanded(TreeViewAdv treeView)
        {
            return AreAllContainersExpanded(treeView);
        }

        /// <summary>
        /// Expands all items in a given tree view.
        /// </summary>
        public static void ExpandAll(this TreeViewAdv treeView)
        {
            ExpandSubContainers(treeView, true);
        }

        /// <summary>
        /// Only a direct child of the tree view is found here; a deeper item has no container on
        /// the root generator and nothing happens.
        /// </summary>
        public static void ExpandAll(TreeViewAdv treeView, TreeViewItemAdv item)
        {
            var container = treeView.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
            if (container != null)
            {
                ExpandSubContainers(container, true);
            }
        }

        /// <summary>
        /// Collapses the expanded item.
        /// </summary>
        public static void CollapseAll(this TreeViewAdv treeView)
        {
            ExpandSubContainers(treeView, false);
        }

        /// <summary>
        /// Expands and collapses a tree view item depending on the value
        /// of the expand parameter.
        /// </summary>
        /// <param name="parentContainer">The container of the tree view items.</param>
        /// <param name="expand">If expand is set to true, the items are expanded.</param>
        private static void ExpandSubContainers(ItemsControl parentContainer, bool expand)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
                // Collapsing clears selection on each visited container so a hidden node is not
                // left selected.
                if (currentContainer != null && !expand && currentContainer.IsSelected)
                {
                    currentContainer.IsSelected = false;
                }
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    currentContainer.IsExpanded = expand;
                    // Setting IsExpanded does not create child containers at once; recursion waits
                    // for the generator, or the children would all look null and be skipped.
                    if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        // The handler removes itself once containers exist, so it runs the descent
                        // only once per expansion and does not pile up handlers.
                        EventHandler eh = null;
                        eh = new EventHandler(delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                ExpandSubContainers(currentContainer, expand);
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        });
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        ExpandSubContainers(currentContainer, expand);
                    }
                }
            }
        }

        /// <summary>
        /// Identify whether all tree view items are expanded or not.
        /// </summary>
        /// <param name="parentContainer">The container of the tree view item.</param>
        /// <returns>If all items are expanded true is returned, else false.</returns>
        private static bool AreAllContainersExpanded(ItemsControl parentContainer)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    if (currentContainer.IsExpanded)
                    {
                        if (!AreAllContainersExpanded(currentContainer))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Expansion here starts child generation so a later check can see the
                        // children; this call still reports false.
                        currentContainer.IsExpanded = true;
                        return false;
                    }
                }
                // A missing container means the item is not realized, which counts as not
                // expanded.
                if (currentContainer == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Selects the tree item within a particular tree view.
        /// </summary>
        private static void SelectItem(this TreeViewAdv treeView, object item)
        {
            ExpandAndSelectItem(treeView, item);
        }

        /// <summary>
        /// Identify the tree item in a tree view for the selection.
        /// </summary>
        /// <param name="parentContainer">The item to be searched for.</param>
        /// <param name="itemToSelect">The item to be selected.</param>
        /// <returns>Returns the item that has been searched for and found.</returns>
        public static TreeViewItemAdv FindTreeViewItem(ItemsControl parentContainer, object itemToSelect)
        {
            var index = 0;
            foreach (var item in parentContainer.Items)
            {
                var container = parentContainer.ItemContainerGenerator.ContainerFromIndex(index);
                // Matching is by reference, not Equals, so an equal but distinct object is not
                // found.
                if (item == itemToSelect)
                {
                    // The cast throws if the matched container is not a TreeViewItemAdv, and the
                    // result is null if no container exists yet.
                    return (TreeViewItemAdv)container;
                }
                index++;
            }

            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    var wasExpanded = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;
                    // When children are not yet generated, the search continues later and this
                    // call cannot return the match; it may return null though the item exists.
                    if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                var foundItem = FindTreeViewItem(currentContainer, itemToSelect);
                                if (foundItem == null)
                                {
                                    currentContainer.IsExpanded = false;
                                }
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        var foundItem = FindTreeViewItem(currentContainer, itemToSelect);
                        if (foundItem == null)
                        {
                            // A branch opened only for searching is put back to its earlier state
                            // when the item is not under it.
                            currentContainer.IsExpanded = wasExpanded;
                        }
                        else
                        {
                            return foundItem;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Selects and expands a tree item within a tree container.
        /// </summary>
        /// <param name="parentContainer">The item to be searched for.</param>
        /// <param name="itemToSelect">The item to be selected.</param>
        /// <returns>Returns true if an item is found and selected else false.</returns>
        private static bool ExpandAndSelectItem(ItemsControl parentContainer, object itemToSelect)
        {
            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
                if (item == itemToSelect)
                {
                    if (currentContainer != null)
                    {
                        currentContainer.IsSelected = true;
                    }
                    return true;
                }
            }

            foreach (var item in parentContainer.Items)
            {
                var currentContainer = parentContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItemAdv;
                if (currentContainer != null && currentContainer.Items.Count > 0)
                {
                    var wasExpanded = currentContainer.IsExpanded;
                    currentContainer.IsExpanded = true;
                    if (currentContainer.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        EventHandler eh = null;
                        eh = delegate
                        {
                            if (currentContainer.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                // A deferred search can only collapse on failure; its result never
                                // reaches the first caller, which has already gone on.
                                if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                                {
                                    currentContainer.IsExpanded = false;
                                }
                                currentContainer.ItemContainerGenerator.StatusChanged -= eh;
                            }
                        };
                        currentContainer.ItemContainerGenerator.StatusChanged += eh;
                    }
                    else
                    {
                        if (!ExpandAndSelectItem(currentContainer, itemToSelect))
                        {
                            currentContainer.IsExpanded = wasExpanded;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Double checks whether the selected item matches with the item to find.
        /// </summary>
        /// <param name="parentContainer">The item to be searched for.</param>
        /// <param name="itemToFind">The item to find.</param>
        /// <param name="parents">The parent items of the item.</param>
        /// <returns>If an item is found true is returned else false.</returns>
        public static bool IsItemSelected(ItemsControl parentContainer, object itemToFind, List<object> parents)
        {
            var currentContainer = parentContainer;
            foreach (var itemToSelect in parents)
            {
                // Once one step gives null, the item cannot be reached and false is returned.
                currentContainer = currentContainer.ItemContainerGenerator.ContainerFromItem(itemToSelect) as TreeViewItemAdv;
                if (currentContainer == null)
                {
                    return false;
                }
            }
            if (currentContainer != null)
            {
                var container = currentContainer.ItemContainerGenerator.ContainerFromItem(itemToFind) as TreeViewItemAdv;
                if (container != null)
                {
                    return container.IsSelected;
                }
            }
            return false;
        }
    }
}
