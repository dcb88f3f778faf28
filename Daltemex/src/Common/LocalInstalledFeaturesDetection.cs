using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using Raize.CodeSiteLogging;

namespace Daltemex.Common
{
    /// <summary>
    /// This will check to see if any of the suite components are installed
    /// </summary>
    public static class LocalInstalledFeaturesDetection
    {
        #region External source
  
        /// <summary>
        /// Installed features that may not appear together with a Moxie install; any feature found
        /// in both this list and the scanned list makes the check report true.
        /// </summary>
        private static List<string>  _NotAllowedMoxieFeatures = new List<string>{"DataServer", "Proxy", "LogServer"};
        /// <summary>
        /// Static and never cleared, so features from earlier calls stay here and a repeated call
        /// can count the same feature twice; the Intersect result is unaffected by duplicates.
        /// </summary>
        private static List<string> _MoxieFeatures            = new List<string>();



        #region DllImports

        [System.Runtime.InteropServices.DllImportAttribute("msi.dll", CharSet = CharSet.Unicode, EntryPoint="MsiGetProductInfo")]
        static extern int MsiGetProductInfo(string product, string property, [System.Runtime.InteropServices.OutAttribute()] System.Text.StringBuilder        valueBuf, ref int len);

        [System.Runtime.InteropServices.DllImportAttribute("msi.dll",                       SetLastError=true,                                  EntryPoint = "MsiEnumProducts"  )]
        static extern int MsiEnumProducts(int iProductIndex, System.Text.StringBuilder lpProductBuf);


        [System.Runtime.InteropServices.DllImportAttribute("msi.dll", SetLastError = true,  EntryPoint = "MsiEnumFeatures")]
        static extern int MsiEnumFeatures(string productCode, int iFeatureIndex, System.Text.StringBuilder lpFeatureBuf, System.Text.StringBuilder lpParentBuf);


        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        static extern INSTALLSTATE MsiQueryFeatureState(string product, string feature);

        #endregion

        #region Enum
        /// <summary>
        /// Values returned by MsiQueryFeatureState; ADVERTISED and REMOVED share the value 1, so a
        /// switch over this enum cannot list both.
        /// </summary>
        public enum INSTALLSTATE : int
        {
            INSTALLSTATE_NOTUSED = -7,  // component disabled
            INSTALLSTATE_BADCONFIG = -6,  // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,  // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4,  // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,  // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,  // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,  // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,  // broken
            INSTALLSTATE_ADVERTISED = 1,  // advertised feature
            INSTALLSTATE_REMOVED = 1,  // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,  // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,  // installed on local drive
            INSTALLSTATE_SOURCE = 4,  // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,  // use default, local or source
        }
        #endregion
        #endregion

        public static bool ContainsMoxieComponents()
        {
            // A product code is a 38-character GUID string, plus one for the terminator gives 39.
            var productBuffer = new StringBuilder(39);
            var productIndex = 0;
            var featureIndex = 0;

            //iterate through all installed MSis
            while ((MsiEnumProducts(productIndex++, productBuffer) == 0))
            {
                var bufLen = 512;
                var productNameBuffer = new StringBuilder(bufLen);

                // The return code is not checked; on failure the buffer stays empty and the name
                // test below fails, so the product is skipped.
                MsiGetProductInfo(productBuffer.ToString(), "ProductName", productNameBuffer, ref bufLen);
                //store all Moxie installers
                if (productNameBuffer.ToString().Contains("Daltemex Moxie"))
                {
                    var len = 512;
                    var featureBuf = new StringBuilder(len);
                    var parentBuf = new StringBuilder(len);

                    // Feature indexes restart at zero for each product.
                    featureIndex = 0;
                    //enumerate all installed locally features for each Moxie installer
                    while ((MsiEnumFeatures(productBuffer.ToString(), featureIndex++, featureBuf, parentBuf) == 0))
                    {
                        var state = MsiQueryFeatureState(productBuffer.ToString(), featureBuf.ToString());
                        // Only features installed on the local drive count; advertised,
                        // run-from-source and absent features are ignored.
                        if (state == LocalInstalledFeaturesDetection.INSTALLSTATE.INSTALLSTATE_LOCAL)
                        {
                            _MoxieFeatures.Add(featureBuf.ToString());
                        }
                    }
                }
            }


            //check if we have any overlapping Moxie features
            return _MoxieFeatures.Intersect(_NotAllowedMoxieFeatures).Any();
        }

    }
}
