/*
 * Entry point: creates the application and main window, lets FeatureManager hook the window and
 * start a configurator, then runs the message loop with that window.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Properties;


namespace Daltemex.Moxie.DSConfiguration
{    
    public class MoxieDataServerConfigApp : Application
    {
        static FeatureManager _featureDetector;
        [STAThread]
        public static void Main(string[] args)
        {                 
            MoxieDataServerConfigApp app = new MoxieDataServerConfigApp();
            MainWindow window = new MainWindow();

            _featureDetector = new FeatureManager(args, window);
            // Called before app.Run so the chosen configurator has filled the window before it is
            // shown.
            _featureDetector.ParseAndRun();
            
            app.Run(window);            
        }
    }    
}
