namespace ComponentArt.Win.UI.Input
{
    /// <summary/>
    public enum InputTextBoxOperation
    {
        /// <summary/>
        Cut = 0,
        /// <summary/>
        Copy = 1,
        /// <summary/>
        Paste = 2
    }

    /// <summary/>
    public enum InputTextBoxRestrictions
    {
        /// <summary/>
        Alpha = 0,
        /// <summary/>
        Numeric = 1,
        /// <summary/>
        AlphaNumeric = 2,
        /// <summary/>
        All = 3,
        /// <summary/>
        None = 4,
    }
}
