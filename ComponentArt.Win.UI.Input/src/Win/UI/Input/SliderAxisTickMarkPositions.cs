namespace ComponentArt.Win.UI.Input
{
	/// <summary/>
	public enum SliderAxisTickMarkPositions
	{
		/// <summary/>
		None = 0,
		/// <summary/>
		TopLeft = 1,
		/// <summary/>
		BottomRight = 2,
		/// <summary/>
		BothSides = 3
	}
}
