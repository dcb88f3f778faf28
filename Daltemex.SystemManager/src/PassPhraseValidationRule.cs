/*
 * WPF validation rule for a passphrase string that accepts only text that is not blank, has no
 * whitespace at either end and is 5 to 256 characters long. The checks run in order and the first
 * failure's message is returned.
 */
namespace Daltemex.SystemManager
{
  using System;
  using System.Windows.Controls;

  public class PassPhraseValidationRule : ValidationRule
  {    
    public string ValidationType { get; set; }

    private const int MIN_PASSPHRASE = 4;
    private const int MAX_PASSPHRASE = 257;     

    /// <summary>
    /// ValidationType must be set, because it is lowercased before any check; the cast throws for a
    /// value that is not a string.
    /// </summary>
    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      string playerpassphrase = (string)value;
      if (ValidationType.ToLower().Equals("notnull") && string.IsNullOrEmpty(playerpassphrase))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      // This check runs whatever ValidationType is, so whitespace-only input always fails.
      if (string.IsNullOrWhiteSpace(playerpassphrase))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      if (char.IsWhiteSpace(playerpassphrase, 0) || char.IsWhiteSpace(playerpassphrase, playerpassphrase.Length - 1))
      {
        return new ValidationResult(false, "Cannot have leading and trailing spaces");
      }

      // Both bounds are exclusive: "abcd" (4) fails, "abcde" (5) passes, and 257 characters fail.
      if (playerpassphrase.Length <= MIN_PASSPHRASE || playerpassphrase.Length >= MAX_PASSPHRASE)
      {
        return new ValidationResult(false, "must be at least 5 characters and atmost 256 characters long");
      }      

     return new ValidationResult(true, null);
    }   
  }  
}
