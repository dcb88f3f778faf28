using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The site's logo.
    /// </summary>
    public interface IBrandingManager
    {
        /// <summary>Null when no logo is set.</summary>
        Branding GetBrandingLogo();

        /// <summary>Writes the image under Content/Branding by the branding's file name and makes it the logo.</summary>
        bool SaveBrandingLogo(IRequestContext context, Branding branding, byte[] content);
    }
}
