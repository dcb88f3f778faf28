/*
 * WPF validation rule for a player ID string that accepts only text that is not blank, has no
 * whitespace at either end and is 1 to 128 characters long.
 */
namespace Daltemex.SystemManager
{
  using System;
  using System.Windows.Controls;

  public class PlayerIDValidationRule : ValidationRule
  {    
    public string ValidationType { get; set; }

    private const int MIN_PLAYERID = 0;
    private const int MAX_PLAYERID = 129;

    /// <summary>
    /// ValidationType must be set, because it is lowercased before any check; the cast throws for a
    /// value that is not a string.
    /// </summary>
    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      string playerID = (string)value;
      if (ValidationType.ToLower().Equals("notnull") && string.IsNullOrEmpty(playerID))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      // This check runs whatever ValidationType is, so an empty or whitespace-only ID always
      // fails.
      if (string.IsNullOrWhiteSpace(playerID))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      if (char.IsWhiteSpace(playerID, 0) || char.IsWhiteSpace(playerID, playerID.Length - 1))
      {
        return new ValidationResult(false, "Cannot have starting and trailing spaces");
      }

      // The bounds are exclusive: a 128-character ID passes and a 129-character ID fails.
      if (playerID.Length <= MIN_PLAYERID || playerID.Length >= MAX_PLAYERID)
      {
        return new ValidationResult(false, "must be at least 1 characters and atmost 256 characters long");
      }            

      return new ValidationResult(true, null);
    }   
  }  
}
