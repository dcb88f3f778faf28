namespace ComponentArt.Win.UI.Input
{
  /// <summary/>
  public enum NumberInputNumberType 
	{
		/// <summary/>
    Currency = 0,
		/// <summary/>
    General = 1,
		/// <summary/>
    Number = 2,
		/// <summary/>
    Percent = 3
  }
}
