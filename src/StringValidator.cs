using System.Text.RegularExpressions;

// Class: StringValidator
//
// Checks of what the player types in account screens.
//
public static class StringValidator
{
  private const int MIN_PASSWORD_LENGTH = 6;

  private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

  public static bool IsValidEmail(string email)
  {
    return !string.IsNullOrEmpty(email) && emailPattern.IsMatch(email);
  }

  public static bool IsValidPassword(string password)
  {
    return !string.IsNullOrEmpty(password) && password.Length >= MIN_PASSWORD_LENGTH && password.Trim().Length == password.Length;
  }
}
