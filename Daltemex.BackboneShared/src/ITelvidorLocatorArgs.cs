using System;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Locator request arguments. Folder or Item gives the target, while Locator and Guid are used
    /// for guid-to-locator lookups.
    /// </summary>
    public interface ITelvidorLocatorArgs
    {
        String SourceMachine { get; set; }
        String SourceQueue { get; set; }
        String ResponseMachine { get; set; }
        String ResponseQueue { get; set; }

        /// <summary>
        /// Target Folder.
        /// Specify target folder if user is requesting a folder locator
        /// </summary>
        IDataFolder Folder { get; set; }

        /// <summary>
        /// Target Item.
        /// Specify target item if user is requesting an item locator
        /// </summary>
        IDataItem Item { get; set; }

        /// <summary>
        /// Specify target locator if GuidToLocator
        /// </summary>
        String Locator { get; set; }

        /// <summary>
        /// Specify target Guid if guid to locator
        /// </summary>
        String Guid { get; set; }

        /// <summary>
        /// Tells which direction the lookup goes.
        /// </summary>
        Boolean ResolveToLocator { get; set; }
    }
}
