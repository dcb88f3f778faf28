namespace ComponentArt.Win.UI.Input
{
	/// <summary/>
	public enum MaskedInputTextMode
	{
		/// <summary/>
		SingleLine = 0,
		/// <summary/>
		Password
	}

	/// <summary/>
	public enum MaskedInputTransformMode
	{
		/// <summary/>
		CreditCard_VisaMasterCard,

		/// <summary/>
		CreditCard_AmEx,

		/// <summary/>
		Custom,

		/// <summary/>
		Telephone_NorthAmerica,

		/// <summary/>
		ZipCode,

		/// <summary/>
		PostalCode_Canada,

		/// <summary/>
		PostalCode_Australia,

		/// <summary/>
		EmailAddress,

		/// <summary/>
		Telephone_NorthAmerica_10,

		/// <summary/>
		Telephone_NorthAmerica_7,

		/// <summary/>
		None
	}
}
