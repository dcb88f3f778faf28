/*
 * A WPF application class with an empty constructor; all of its behaviour comes from the base
 * Application type.
 */
using System.CodeDom.Compiler;
using System.Resources;
using System.Windows;
using Daltemex.Common;
using Daltemex.Moxie.ImageResources;
using Daltemex.Studio.Diagnostics;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio
{
    public class MoxieStudioApp : Application
    {
        public MoxieStudioApp()
        {
        }
    }
}
