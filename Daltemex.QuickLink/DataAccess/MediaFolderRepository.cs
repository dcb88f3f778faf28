/*
 * Stores and loads MediaFolder rows, by id or filtered by folder type. FolderType travels to and
 * from the database as its integer value: it is cast to int for parameters and cast back from the
 * FolderType column in ReadMediaFolder. All work runs inside Run, so failures are logged with the
 * method's arguments before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// The media folders the zones may use, in the main QuickLink database.
    /// </summary>
    public class MediaFolderRepository : SqlCeRepositoryBase, IMediaFolderRepository
    {
        public MediaFolderRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public IEnumerable<MediaFolder> GetMediaFoldersByType(FolderType folderType)
        {
            // The enum is sent as its int value, so the stored column must hold the same numbers
            // the FolderType members have.
            return Run(() => Read(DataAccessSql.GetMediaFoldersByType, ReadMediaFolder, "@FOLDERTYPE", (int)folderType).ToArray(), MethodBase.GetCurrentMethod(), folderType);
        }

        public MediaFolder GetMediaFolderById(long id)
        {
            return Run(() => Read(DataAccessSql.GetMediaFolderById, ReadMediaFolder, "@ID", id).FirstOrDefault(), MethodBase.GetCurrentMethod(), id);
        }

        public MediaFolder AddMediaFolder(MediaFolder mediaFolder)
        {
            if (mediaFolder == null)
            {
                throw new ArgumentNullException("mediaFolder");
            }

            return Run(() =>
                {
                    // Id is set on the passed folder from the new row's identity, and that same
                    // instance is returned.
                    mediaFolder.Id = Insert(DataAccessSql.InsertMediaFolder, "@FOLDERLOCATION", mediaFolder.FolderLocation, "@FOLDERTYPE", (int)mediaFolder.FolderType);
                    return mediaFolder;
                },
                MethodBase.GetCurrentMethod(), mediaFolder);
        }

        public bool DeleteMediaFolder(long id)
        {
            return Run(() => Execute(DataAccessSql.DeleteMediaFolder, "@ID", id) > 0, MethodBase.GetCurrentMethod(), id);
        }

        private static MediaFolder ReadMediaFolder(SqlCeDataReader reader)
        {
            // Any integer in the FolderType column becomes a FolderType, whether or not a member
            // carries that value, because a cast does not check.
            return new MediaFolder
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                FolderLocation = Text(reader, "FolderLocation"),
                FolderType = (FolderType)Convert.ToInt32(reader["FolderType"], CultureInfo.InvariantCulture)
            };
        }
    }
}
