/*
 * A DataGrid text column whose cells are single-line, ellipsis-trimmed text blocks styled from a
 * shared dictionary's TextBlockService style.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls.StandardGrid
{
	public class DataGridToolTipTextColumn : DataGridTextColumn
	{
		private ResourceDictionary myresourcedictionary;

		public DataGridToolTipTextColumn()
		{
			myresourcedictionary = new ResourceDictionary();
			myresourcedictionary.Source = new Uri("/Daltemex.Controls;component/StandardGrid/TextBlockServiceDictionary.xaml", UriKind.RelativeOrAbsolute);

			// The new style is based on TextBlockService rather than being it; if the key is
			// absent or not a Style, the cast gives null and the style has no base.
			this.ElementStyle = new Style(typeof(TextBlock), myresourcedictionary["TextBlockService"] as Style);
		}

		protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
		{
			// The base text column builds a TextBlock, so the cast holds.
			TextBlock textBlock = (TextBlock)base.GenerateElement(cell, dataItem);
			textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
			textBlock.TextWrapping = TextWrapping.NoWrap;
			return textBlock;
		}
	}
}
