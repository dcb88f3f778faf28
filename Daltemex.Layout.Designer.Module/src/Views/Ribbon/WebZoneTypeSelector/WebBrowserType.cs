/*
 * Browser engine choice for web zones: IE, Gecko or Chromium, numbered from zero.
 */
namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    public enum WebBrowserType
    {
      IE, 
      Gecko,
      Chromium
    }
}
