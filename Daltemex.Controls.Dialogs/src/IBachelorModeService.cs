/*
 * Gets or sets integers by string key; GetValue takes a fallback default.
 */
namespace Daltemex.Controls.Dialogs
{
    public interface IBachelorModeService
    {
        int GetValue(string item, int defaultValue);
        void SetValue(string item, int value);
    }
}
