namespace Daltemex.Presentation.Controls
{
	public partial class PropertyWrapper
	{
		/// <summary>The smallest value a numeric row's editor offers (null: no bound).</summary>
		public double? MinimumValue { get; set; }

		/// <summary>Makes the row read its value, kind and state from the items again (after they were changed behind it).</summary>
		public void InvalidatePropertyWrapper()
		{
			OnPropertyChanged("Value");
			OnPropertyChanged("PropertyType");
			OnPropertyChanged("Enabled");
		}
	}

	public sealed partial class MultiplePropertyWrapper
	{
		/// <summary>Turns the row's editor off (the selection's sources cannot be edited together).</summary>
		public void DisableEdit()
		{
			Enabled = false;
		}
	}
}
