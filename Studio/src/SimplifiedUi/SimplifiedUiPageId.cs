namespace Daltemex.Studio.SimplifiedUi
{
    /// <summary>The pages of the Studio's start page (modern view) that hold buttons.</summary>
    public enum SimplifiedUiPageId
    {
        HomePage,
        AdvancedPage,
        MyResourcesPage,
        GettingStartedPage
    }
}
