namespace ComponentArt.Win.UI.Input
{
	/// <summary/>
	public enum ComboBoxCollapseSlideMode
	{
		/// <summary/>
		None = 0,
		/// <summary/>
		Linear = 1,
		/// <summary/>
		Accelerate = 2,
		/// <summary/>
		Decelerate = 3
	}

	/// <summary/>
	public enum ComboBoxCollapseTransitionMode
	{
		/// <summary/>
		None = 0,
		/// <summary/>
		Fade = 1
	}

    /// <summary>
    /// Local mirror of the service's SoaComboBoxDataConditionOperand; values 0 to 8 match it by
    /// number, so keep them aligned. NotIn = 9 exists only here and has no counterpart in the
    /// contract.
    /// </summary>
    public enum ComboBoxDataConditionOperand
    {
        Equals = 0,
        LessThan = 1,
        LessThanOrEqual = 2,
        GreaterThan = 3,
        GreaterThanOrEqual = 4,
        Contains = 5,
        StartsWith = 6,
        NotEqualTo = 7,
        In = 8,
        NotIn = 9
    }

	/// <summary/>
	public enum ComboBoxExpandSlideMode
	{
		/// <summary/>
		None = 0,
		/// <summary/>
		Linear = 1,
		/// <summary/>
		Accelerate = 2,
		/// <summary/>
		Decelerate = 3
	}

	/// <summary/>
	public enum ComboBoxExpandTransitionMode
	{
		/// <summary/>
		None = 0,
		/// <summary/>
		Fade = 1
	}

	/// <summary/>
	public enum ComboBoxFilteringTypeMode
	{
		/// <summary/>
		StartsWith = 0,
		/// <summary/>
		Contains = 1
	}

    /// <summary>
    /// Where list items come from. SOA fetches pages through ISoaComboBoxService; values are
    /// implicit, so reordering members changes their numbers.
    /// </summary>
    public enum ComboBoxOperationTypeMode
    {
        /// <summary/>
        Items,

        /// <summary/>
        Event,

        /// <summary/>
        SOA
    }

    /// <summary/>
    public enum ComboBoxPagingDirection
	{
		/// <summary/>
		Up,
		/// <summary/>
		Down
	}
}
