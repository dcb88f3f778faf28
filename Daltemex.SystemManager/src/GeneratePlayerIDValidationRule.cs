namespace Daltemex.SystemManager
{
  using System;
  using System.Globalization;
  using System.Windows.Controls;

  /// <summary>
  /// Checks the value for validation
  /// </summary>
  public class GeneratePlayerIDValidationRule : ValidationRule
  {
    /// <summary>
    /// Lengths are checked with strict comparisons, so the accepted range is 1 to 128 characters.
    /// </summary>
    private const int MIN_PLAYERID = 0;
    private const int MAX_PLAYERID = 129;

    /// <summary>
    /// get or set the validation type
    /// </summary>
    public string ValidationType { get; set; }

    /// <summary>
    /// Validates the player id
    /// </summary>
    /// <param name="value">Player id to validate</param>
    /// <param name="cultureInfo">Not used</param>
    /// <returns>Validation result</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // A non-string value throws InvalidCastException here instead of failing validation.
      string playerID = (string)value;
      // ValidationType must be set, or ToLower throws; the null or empty case returns the same
      // result with or without it.
      if (ValidationType.ToLower().Equals("notnull") && string.IsNullOrEmpty(playerID))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      if (string.IsNullOrWhiteSpace(playerID))
      {
        return new ValidationResult(false, "Cannot be empty");
      }

      // Only the first and last characters are checked; inner spaces are allowed.
      if (char.IsWhiteSpace(playerID, 0) || char.IsWhiteSpace(playerID, playerID.Length - 1))
      {
        return new ValidationResult(false, "Cannot have beggining and trailing spaces");
      }

      // Example: 128 characters passes and 129 fails, whatever the message text says.
      if (playerID.Length <= MIN_PLAYERID || playerID.Length >= MAX_PLAYERID)
      {
        return new ValidationResult(false, "must be at least 1 characters and atmost 256 characters long");
      }

      return new ValidationResult(true, null);
    }
  }
}
