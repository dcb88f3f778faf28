using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Daltemex.Sync.Manager.Shared;
using RestSharp;

namespace Daltemex.SyncManager
{
    /// <summary>A folder of an Ink site in the folder picker: its id, its path below the site's root ("Photos\2019") and its parent's id.</summary>
    public class InkFolderModel
    {
        public InkFolderModel(Guid id, string folderPath)
        {
            Id = id;
            FolderPath = folderPath ?? string.Empty;
        }

        public Guid Id { get; private set; }

        public Guid ParentFolderId { get; set; }

        public string FolderPath { get; private set; }

        /// <summary>The last name of the path.</summary>
        public string FolderName
        {
            get { return FolderPath.Substring(FolderPath.LastIndexOf('\\') + 1); }
        }

        public override string ToString()
        {
            return FolderPath;
        }
    }

    /// <summary>Calls of the Ink site's folders API (as the task dialog makes them: the API key in a header, JSON answers).</summary>
    public static class InkHelpers
    {
        /// <summary>
        /// Adds every folder below the parent (below the folder of the info when no parent is given) to the list, each
        /// after its parent, their paths below parentPath.
        /// </summary>
        public static void GetAllSubfolders(InkFolderInfo info, InkFolderModel parent, string parentPath, ref List<InkFolderModel> folders)
        {
            var parentId = parent == null ? info.FolderGuid : parent.Id;
            string continuation = null;
            do
            {
                var url = string.Format(CultureInfo.InvariantCulture, "{0}/api/folders/v4/?parentfolder={1}&fields=id,name,description&max=50{2}",
                    info.Url.TrimEnd('/'), parentId, continuation == null ? string.Empty : "&continue=" + continuation);
                var request = new RestRequest(Method.GET);
                request.AddHeader(MessageResources.InkAPIKey, info.ApiKey);
                var response = new RestClient(url).Execute<FolderRoot>(request);
                if (response.StatusCode != HttpStatusCode.OK || response.Data == null || response.Data.Contents == null)
                {
                    return;
                }
                foreach (var content in response.Data.Contents.OrderBy(f => f.Name))
                {
                    Guid id;
                    if (!Guid.TryParse(content.Id, out id))
                    {
                        continue;
                    }
                    var folder = new InkFolderModel(id, string.IsNullOrEmpty(parentPath) ? content.Name : parentPath + "\\" + content.Name) { ParentFolderId = parentId };
                    folders.Add(folder);
                    GetAllSubfolders(info, folder, folder.FolderPath, ref folders);
                }
                continuation = response.Data.ContinuationToken;
            }
            while (!string.IsNullOrEmpty(continuation));
        }
    }
}
