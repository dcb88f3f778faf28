using System.ComponentModel.DataAnnotations;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A directory search: the name (a "*" stands for any text) and what is looked for.
    /// </summary>
    public class SearchCriteria
    {
        public SearchCriteria()
        {
            SearchType = SearchType.User;
        }

        [Required]
        public string Name { get; set; }

        public SearchType SearchType { get; set; }
    }
}
