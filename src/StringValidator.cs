/*
 * Checks an email and a password typed on an account screen; both checks return false for null or
 * empty input.
 */
using System.Text.RegularExpressions;
using online.common;

// Class: StringValidator
//
// Checks of what the player types in account screens.
//
public static class StringValidator
{
  private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

  public static bool IsValidEmail(string email)
  {
    return !string.IsNullOrEmpty(email) && emailPattern.IsMatch(email);
  }

  public static bool IsValidPassword(string password)
  {
    // Both length bounds are inclusive.
    return !string.IsNullOrEmpty(password) && password.Length >= Constraints.MinPasswordLength && password.Length <= Constraints.MaxPasswordLength;
  }
}
