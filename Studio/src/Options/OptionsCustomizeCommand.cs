namespace Daltemex.Studio.Options
{
    /// <summary>
    /// Options Page associated with the module being displayed.
    /// </summary>
    public class OptionsCustomizeCommand
    {
        string _ImageSource;
        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        public string ImageSource 
        {
            get { return _ImageSource; }
            set { _ImageSource = value; }
        }

        string _Text;
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text 
        {
            // Text is whatever was passed to the constructor or set since; nothing here checks it
            // or converts it.
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsCustomizeCommand"/> class.
        /// </summary>
        /// <param name="imageSource">The image source.</param>
        /// <param name="text">The text.</param>
        public OptionsCustomizeCommand(string imageSource, string text)
        {
            // Both values are stored exactly as given, with no checks, so either one may be null.
            this._ImageSource = imageSource;
            this._Text = text;
        }
    }
}
