using System.Windows;

using QuaneniaSoftware.Windows.Controls.Editors;
using QuaneniaSoftware.Windows.Controls.Navigation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;

namespace Daltemex.Script.Editor.Module
{
    /// <summary>
    /// Each constructor below creates a control only so that its type is referenced; the instances
    /// are discarded.
    /// </summary>
    public static class MSBuildHelper
    {
        /// <summary>
        /// This class explicitly references types that would otherwise not be included in
        /// the MSBuild generated assembly.  This ensures that the types are included and
        /// available.
        /// </summary>

        #region STATIC CONSTRUCTOR
        static MSBuildHelper()
        {
            #region QuaneniaSoftware.Windows.Controls.Editors

            new Int32EditBox();
            new TimeSpanEditBox();

            #endregion

            #region QuaneniaSoftware.Windows.Controls.Navigation

            new ExplorerBar();

            #endregion

            #region QuaneniaSoftware.Windows.Controls.SyntaxEditor

            new SyntaxEditor();
            #endregion
        }
        #endregion
    }
}
