using System;
using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Data.Configuration
{
    public partial class LocalConfig
    {
        /// <summary>The saved setting as XML; false (and null) when there is none for this version or it is not XML.</summary>
        public bool TryGetSetting(string section, string key, Version version, out XElement value)
        {
            value = null;
            string text;
            if (!TryGetSetting(section, key, version, out text) || string.IsNullOrEmpty(text))
            {
                return false;
            }
            try
            {
                value = XElement.Parse(text);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public void SaveSetting(string section, string key, Version version, XElement value)
        {
            SaveSetting(section, key, version, value == null ? null : value.ToString(SaveOptions.DisableFormatting));
        }
    }
}
