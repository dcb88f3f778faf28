using System.Collections.Generic;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>A page of the folders an Ink site lists (its folders API, as JSON); more pages follow while ContinuationToken is set.</summary>
    public class FolderRoot
    {
        public List<FolderContent> Contents { get; set; }

        public string ContinuationToken { get; set; }
    }

    /// <summary>A folder an Ink site lists.</summary>
    public class FolderContent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    /// <summary>The galleries an Ink site lists (its galleries API, as JSON).</summary>
    public class GalleryRoot
    {
        public List<GalleryContent> Contents { get; set; }
    }

    /// <summary>A gallery an Ink site lists.</summary>
    public class GalleryContent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
