namespace ComponentArt.Win.UI.Input
{
	/// <summary/>
	public enum RangeSliderDragPoint
	{
		/// <summary/>
		SelectionStart,

		/// <summary/>
		SelectionEnd,

		/// <summary/>
		WholeSlider
	}
}
