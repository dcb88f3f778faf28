/*
 * Exposes one MainWindowViewModel through Main. The field is static, so each new locator replaces
 * the instance that every locator returns.
 */
namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class ViewModelLocator
    {
        /// <summary>
        /// The private main.
        /// </summary>
        private static MainWindowViewModel _main;

        public ViewModelLocator()
        {
            //Initialize viewmodels  
            _main = new MainWindowViewModel();
        }

        public MainWindowViewModel Main
        {
            get { return _main; }
        }
    }
}
