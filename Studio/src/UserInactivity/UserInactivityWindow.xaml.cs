namespace Daltemex.Studio.UserInactivity
{
    /// <summary>
    /// Tells the user that the Studio disconnected for inactivity; its model (UserInactivityViewModel) and its
    /// commands are StudioInactivityManager's.
    /// </summary>
    public partial class UserInactivityWindow
    {
        public UserInactivityWindow()
        {
            InitializeComponent();
        }
    }
}
