/*
 * Adapts a table zone editor's cell selection to the text formatting properties of the base
 * wrapper. When the editor reports a selection change through the weak event manager, the font,
 * colour and alignment of the selected cells are merged into single values. Those values are
 * loaded into the wrapper inside an internal update. When a formatting property later changes, the
 * matching handler writes it to every cell of every selected grouping.
 */
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TableZoneEditor = Daltemex.Presentation.Design.Controls.TableZoneEditor;

namespace Daltemex.Presentation.Design
{
    internal sealed class TableCellTextWrapper : TextWrapper, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// The editor whose SelectedItems supply the cells that are read on selection changes and
        /// written by every change handler.
        /// </summary>
        public TableZoneEditor Editor { get; private set; }
        public TableCellTextWrapper(TableZoneEditor editor)
            : base()
        {
            this.Editor = editor;
            // Subscribing through the weak event manager keeps the editor from holding a strong
            // reference to this wrapper.
            CellSelectionWeakEventManager.AddListener(editor, this);
        }

        /// <summary>
        /// Merges the formatting of all selected cells: a value survives only if every cell shares
        /// it, and otherwise it becomes null for mixed. Bold and italic stay true only when every
        /// cell is bold or italic. For example, cells of 12 and 14 points leave the size as null.
        /// </summary>
        private void editor_CellSelectionChanged(object sender, EventArgs e)
        {
            IEnumerable<TableCell> cells = from c in Editor.SelectedItems from cell in c.Cells select cell;
            FontFamily selectedFamily = null;
            bool selectedIsItalic = false;
            bool selectedIsBold = false;
            double? selectedSize = null;
            Brush selectedForeground = null;
            TextAlignment? selectedTextAlignment = null;
            VerticalAlignment? selectedVerticalAlignment = null;
            // Records whether any cell was seen; the first cell seeds every merged value, and
            // later cells can only clear them.
            bool bInitialized = false;
            foreach (var cell in cells)
            {
                if (!bInitialized)
                {
                    bInitialized = true;
                    selectedFamily = cell.FontFamily;
                    selectedIsItalic = cell.FontStyle == FontStyles.Italic;
                    selectedIsBold = cell.FontWeight == FontWeights.Bold;
                    selectedSize = cell.FontSize;
                    selectedForeground = cell.Foreground;
                    selectedTextAlignment = cell.TextAlignment;
                    selectedVerticalAlignment = cell.VerticalContentAlignment;
                }
                else
                {
                    if (!(cell.FontFamily == selectedFamily))
                        selectedFamily = null;
                    // Once the size is cleared, later cells are compared against 0 instead.
                    if (cell.FontSize != (selectedSize ?? 0))
                        selectedSize = null;
                    if (!(cell.Foreground == selectedForeground))
                        selectedForeground = null;
                    if (cell.FontStyle != FontStyles.Italic)
                        selectedIsItalic = false;
                    if (cell.FontWeight != FontWeights.Bold)
                        selectedIsBold = false;
                    if (cell.TextAlignment != selectedTextAlignment)
                        selectedTextAlignment = null;
                    if (cell.VerticalContentAlignment != selectedVerticalAlignment)
                        selectedVerticalAlignment = null;
                }
            }
            // The merged values are loaded as one internal update of the base wrapper, not as
            // separate edits.
            this.BeginInternalUpdate();
            this.FontFamily = selectedFamily;
            this.FontBold = selectedIsBold;
            this.FontItalic = selectedIsItalic;
            this.FontSize = selectedSize;
            this.Foreground = selectedForeground;
            this.TextAlignment = selectedTextAlignment;
            this.VerticalAlignment = selectedVerticalAlignment;
            this.EndInternalUpdate();
            // With an empty selection nothing was merged, so the wrapper is disabled.
            this.IsEnabled = bInitialized;
        }

        /// <summary>
        /// A null alignment stands for a mixed selection and leaves the cells untouched.
        /// </summary>
        protected override void OnTextAlignmentChanged(TextAlignment? newValue, TextAlignment? oldValue)
        {
            if (newValue.HasValue)
            {
                foreach (var cellGrouping in Editor.SelectedItems)
                {
                    foreach (var cell in cellGrouping.Cells)
                    {
                        cell.TextAlignment = newValue.Value;
                    }
                }
            }
        }

        protected override void OnFontBoldChanged(bool newValue, bool oldValue)
        {
            foreach (var cellGrouping in Editor.SelectedItems)
            {
                foreach (var cell in cellGrouping.Cells)
                {
                    // False sets Normal weight, so turning bold off also replaces any other weight
                    // such as SemiBold.
                    cell.FontWeight = newValue == true ? FontWeights.Bold : FontWeights.Normal;
                }
            }
        }

        protected override void OnFontFamilyChanged(FontFamily newValue, FontFamily oldValue)
        {
            foreach (var cellGrouping in Editor.SelectedItems)
            {
                foreach (var cell in cellGrouping.Cells)
                {
                    cell.FontFamily = newValue;
                }
            }
        }

        protected override void OnFontItalicChanged(bool newValue, bool oldValue)
        {
            foreach (var cellGrouping in Editor.SelectedItems)
            {
                foreach (var cell in cellGrouping.Cells)
                {
                    // False writes Normal, which also replaces an Oblique style.
                    cell.FontStyle = newValue == true ? FontStyles.Italic : FontStyles.Normal;
                }
            }
        }

        /// <summary>
        /// Only a concrete size is applied; null means the selection is mixed.
        /// </summary>
        protected override void OnFontSizeChanged(double? newValue, double? oldValue)
        {
            if (newValue.HasValue)
            {
                foreach (var cellGrouping in Editor.SelectedItems)
                {
                    foreach (var cell in cellGrouping.Cells)
                    {
                        cell.FontSize = newValue.Value;
                    }
                }
            }
        }

        protected override void OnForegroundChanged(Brush newValue, Brush oldValue)
        {
            foreach (var cellGrouping in Editor.SelectedItems)
            {
                foreach (var cell in cellGrouping.Cells)
                {
                    cell.Foreground = newValue;
                }
            }
        }

        protected override void OnVerticalAlignmentChanged(VerticalAlignment? newValue, VerticalAlignment? oldValue)
        {
            if (newValue.HasValue)
            {
                foreach (var cellGrouping in Editor.SelectedItems)
                {
                    foreach (var cell in cellGrouping.Cells)
                    {
                        cell.VerticalContentAlignment = newValue.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles only CellSelectionWeakEventManager events; returning false tells the weak event
        /// system that any other manager's event was not handled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CellSelectionWeakEventManager))
            {
                this.editor_CellSelectionChanged(sender, e);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
