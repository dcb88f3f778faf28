/*
 * Builds the Trust Center options page, which only describes itself through PageProperties: its
 * page id, its resource title and itself as the page content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Daltemex.Studio.Modules;
using Daltemex.Studio.SimplifiedUi;
using static Daltemex.Studio.SimplifiedUi.SimplifiedUiCommands;

namespace Daltemex.Studio.Options
{
    public partial class OptionsTrust : IOptionsPage
    {

        #region Properties

        /// <summary>
        /// Set once in the constructor and holds this page's id, title and content.
        /// </summary>
        public OptionsPagePropertiesBase PageProperties { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// No apply, cancel or show handlers are attached, so this page stores nothing.
        /// </summary>
        public OptionsTrust()
        {
            InitializeComponent();

            PageProperties = new OptionsPagePropertiesBase();
            // OptionPages.Trust identifies this page among the option pages.
            PageProperties.OptionsPage = OptionPages.Trust;
            PageProperties.Title = Properties.Resources.TrustCenter;
            PageProperties.PageContent = this;
        }

        #endregion

    }

}
