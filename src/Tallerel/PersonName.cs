using System;
using System.Linq;

namespace Tallerel
{
  /// <summary>
  /// Represents a name of a person.
  /// </summary>
  /// <remarks>
  /// This class doesn't handle person names containing prefix or suffixes.
  /// </remarks>
  public class PersonName
  {
    public string FirstName { get; private set; }

    public string LastName { get; private set; }

    public string FullName => FirstName + " " + LastName;

    public char[] Initials { get; private set; }

    public string InitialsString => new string(this.Initials);

    /// <summary>
    /// Throws FormatException for input it cannot split into at least a first and a last name.
    /// </summary>
    private PersonName(string fullName)
    {
      if (fullName == null)
      {
        throw new ArgumentNullException("name");
      }

      // remove surrounding quote(s).
      fullName = fullName.Trim().Trim(new[] {'\'', '"'});
      if (fullName.Length == 0)
        throw new FormatException();

      // remove the anything after '/' and consider the first part the name.
      int slashCharIndex = fullName.IndexOf('/');
      // A '/' at index 0 is not treated as a separator; the text is kept as it is.
      if (slashCharIndex > 0)
      {
        fullName = fullName.Substring(0, slashCharIndex);
      }

      // Abc Def [Xyz]
      string[] words = SplitNames(fullName);
      if (words.Length == 0)
        throw new FormatException();

      if (words.Length == 1)
      {
        // Maybe user supplies account name instead of display name.
        string account = words[0];

        // See if this is an email address - if it is, try to take account name part as the name.
        int domainSepIndex = account.IndexOf('@');
        // A single word is accepted only if it has an '@' with text before it.
        if (domainSepIndex <= 0)
          throw new FormatException();

        // If the account doesn't contain dot or underscore as the name separator, then
        // We cannot figure out the first name and the last name.
        string[] components = account.Substring(0, domainSepIndex).Split('.', '_');
        // At least two non-empty parts are needed: "john.smith@x" passes, "john.@x" does not.
        if (components.Length < 2 || components.Count(n => n.Length == 0) >= components.Length - 1)
        {
          throw new FormatException();
        }

        // Otherwise, get the first character uppercased.
        words = components.Select(n => n.Length >= 2 ? char.ToUpper(n[0]) + n.Substring(1) : n).ToArray();
      }

      // Remove continous auote(s) once again
      words[0] = words[0].TrimStart(new[] {'\'', '"'});
      // Only the first and last words are trimmed, so quotes inside the name remain.
      words[words.Length - 1] = words[words.Length - 1].TrimEnd(new[] {'\'', '"'});

      // Get the first character uppercases for each word if possible.
      words = words.Select(n => n.Length >= 2 ? char.ToUpper(n[0]) + n.Substring(1) : n).ToArray();

      // Display name starts with LastName, Delimited-by-comma-mode? - Move LastName (At 0) to the end.
      if (words[0].EndsWith(","))
      {
        // "Smith, John" becomes ["John", "Smith"]: the comma is removed and the word moves to the
        // end.
        words = words.Skip(1).Concat(words[0].Substring(0, words[0].Length - 1).ToEnumerable()).ToArray();
      }

      // Gets the initials.
      this.Initials = words.Select(word => word[0]).ToArray();

      // FirstName and LastName assginment.
      this.FirstName = string.Join(" ", System.ArrayExtensions.Slice(words, words.Length - 1));
      // Everything before the last word becomes FirstName, including middle names.
      this.LastName = words.Last();
    }

    private static string[] SplitNames(string fullName)
    {
      var result =
        fullName.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries).Select(word => word.Trim()).ToList();

      // Words in round or square brackets are dropped, such as "(Contractor)" or "[IT]".
      result.RemoveAll(s => s.StartsWith("(") && s.EndsWith(")"));
      result.RemoveAll(s => s.StartsWith("[") && s.EndsWith("]"));

      return result.ToArray();
    }

    /// <summary>
    /// Parses a full name to get the person name.
    /// </summary>
    /// <param name="fullName">Name of the person.</param>
    /// <returns>Person name parts.</returns>
    /// <exception cref="System.FormatException"/>
    public static PersonName Parse(string fullName)
    {
      return new PersonName(fullName);
    }

    /// <summary>
    /// Converts a person display name to a PersonName object.
    /// </summary>
    /// <param name="fullName">Person display name.</param>
    /// <param name="personName">Converted person name object.</param>
    /// <returns>true if successful, otherwise false.</returns>
    public static bool TryParse(string fullName, out PersonName personName)
    {
      personName = null;
      // Empty input is rejected without calling Parse; all other failures are caught below.
      if (string.IsNullOrEmpty(fullName))
      {
        return false;
      }

      try
      {
        personName = PersonName.Parse(fullName);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
