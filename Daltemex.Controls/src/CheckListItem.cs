/*
 * A check-list entry: a text label with a checked flag, listed by DropDownCheckBox.
 */
namespace Daltemex.Controls
{
	public class CheckListItem
	{	
		#region Properties
		public string Text { get; set; }
		public bool Checked { get; set; }
		#endregion
	}
}
