namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The site's logo: the name of its file under Content/Branding.
    /// </summary>
    public class Branding
    {
        public string LogoFileName { get; set; }
    }
}
