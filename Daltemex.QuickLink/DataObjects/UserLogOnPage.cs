using System.ComponentModel.DataAnnotations;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The sign-in form: a directory account name and its password.
    /// </summary>
    public class UserLogOnPage
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }
    }
}
