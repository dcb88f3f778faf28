/*
 * A WPF menu item that carries, besides its header and optional icon, the data for one logic
 * expression choice: path, path identifier, display name, value type and format. Both constructors
 * fill these and then load the icon.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Moxie.ImageResources;
using Daltemex.Data;
namespace Daltemex.Playlists.Builder
{
    public class LogicMenuItem : MenuItem
    {
        public enum ExpressionType
        {
            Default,
            String,
            Date,
            Time,
            Timespan,
            Integer,
            Decimal,
            Double,
            Boolean,
            StringChoice,
            SingleStringChoice,
            NumericChoice,
            DateTimeChoice,
            DataServerEditor,
            DataServerValue,
            UseEditor,
            UseStringEditor
        };

        public string ExpressionPath { get; set; }

        public string ExpressionPathGuid { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// Neither constructor sets this or ValueGuid, so both start null until assigned.
        /// </summary>
        public string AssignedValue { get; set; }

        public string ValueGuid { get; set; }

        public ExpressionType ValueType { get; set; }

        public string Format { get; set; }

        public LogicMenuItem(string menuText, string path,string pathGuid, string friendlyName, string imageSource, ExpressionType valueType, string format)
        {
            Header = menuText;
            ExpressionPath = path;
            ExpressionPathGuid = pathGuid;
            FriendlyName = friendlyName;
            ValueType = valueType;
            Format = format;
            PrepareImage(imageSource);
        }

        /// <summary>
        /// Uses the menu text as the friendly name and sets the identifier and format to empty
        /// strings, not null.
        /// </summary>
        public LogicMenuItem(string menuText, string path, string imageSource, ExpressionType valueType)
        {
            Header = menuText;
            ExpressionPath = path;
            ExpressionPathGuid = string.Empty;
            FriendlyName = menuText;
            ValueType = valueType;
            Format = string.Empty;
            PrepareImage(imageSource);
        }

        /// <summary>
        /// On a null or empty source the Icon is left unset; otherwise it becomes a new Image whose
        /// source is the named resource cast to ImageSource.
        /// </summary>
        private void PrepareImage(string imageSource)
        {
            if (!string.IsNullOrEmpty(imageSource))
            {
                this.Icon = new Image();
                ((Image)this.Icon).Source = (ImageSource)ImageDpiHelper.GetImageResourse(imageSource);
            }
        }
    }
}
