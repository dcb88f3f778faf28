namespace Daltemex.Studio
{
    /// <summary>
    /// The Studio module's main content, its start page: the start page's tabs (modern or classic view) over the
    /// page's model, which the Studio keeps up to date (connection, licence and data-pipe states, news).
    /// </summary>
    public partial class StudioPage
    {
        public StudioPage(StudioModule module)
        {
            Module = module;
            Model = new StudioPageViewModel { HomePageButtons = Profile.Current.HomePageButtons };
            InitializeComponent();
            _StudioTabControl.ViewModel = Model;
        }

        public StudioModule Module { get; private set; }

        public StudioPageViewModel Model { get; private set; }
    }
}
