/*
 * Duration choice with explicit values: Prompt is 0, Always 1 and Never 2.
 */
namespace Daltemex.Presentation.Design
{
    public enum MediaSetDuration
    {
        Prompt = 0,
        Always = 1,
        Never = 2,
    }
}
