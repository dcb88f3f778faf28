/*
 * Base for input formats: public fields carry the length limit, validation pattern, key
 * restriction and mask strings, and subclasses supply Mask, Unmask and Validate.
 */
using System.Text.RegularExpressions;


namespace ComponentArt.Win.UI.Input
{
    public abstract class MaskedInputTransform
    {
        public int maxLength;
        public Regex validationRegex = new Regex(".*");
        public InputTextBoxRestrictions Restrict = InputTextBoxRestrictions.All;
        public string maskFormat = "";
        public string maskVisual = "";

        public abstract string Mask(string input);
        public abstract string Unmask(string input);
        public abstract bool Validate(string input);
    }
}
