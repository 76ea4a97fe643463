using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SyreTor.Commons
{
    /// <summary>
    /// A set of static methods for working with file names and paths.
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// Converts an arbitrary string into a valid file name.
        /// </summary>
        /// <param name="name">
        /// A file name to convert.
        /// </param>
        public static string MakeValidFileName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // The first alternative replaces trailing dots, together with any invalid characters
            // just before them, with a single "_". The second replaces each run of invalid
            // characters with one "_"; for example, "a<>b." becomes "a_b_".
            string invalidReStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
            return Regex.Replace(name, invalidReStr, "_");
        }

/// <summary>
/// Determines whether the specified file name is legal for current operating system.
/// </summary>
/// <param name="filePath">
/// A file path being checked.
/// </param>
/// <returns>
/// <see langword="true"/> if the file has a legal file name for
/// current os; <see langword="false"/> if the file name is illegal.
/// </returns>
public static bool IsLegalFileName(string filePath)
{
    if (filePath == null)
    {
        throw new ArgumentNullException("name");
    }

    // Only the last path segment is checked, so invalid characters in directory names are allowed.
    string fileName = Path.GetFileName(filePath);

    foreach (char c in Path.GetInvalidFileNameChars())
    {
        if (fileName.IndexOf(c) >= 0)
        {
            return false;
        }
    }

    return true;
}

/// <summary>
/// Converts a file path to a "file://" URI.
/// </summary>
/// <param name="filePath">
/// A file path to convert.
/// </param>
public static string FilePathToFileUrl(string filePath)
{
    if (filePath == null)
    {
        throw new ArgumentNullException("filePath");
    }

    StringBuilder uri = new StringBuilder();

    foreach (char v in filePath)
    {
        // Characters above U+00FF are passed through unescaped.
        if ((v >= 'a' && v <= 'z') || (v >= 'A' && v <= 'Z') ||
            (v >= '0' && v <= '9') ||
            v == '+' || v == '/' || v == ':' || v == '.' || v == '-' || v == '_' || v == '~' ||
        v > '\xFF')
        {
            uri.Append(v);
        }
        else if (v == Path.DirectorySeparatorChar ||
            v == Path.AltDirectorySeparatorChar)
        {
            uri.Append('/');
        }
        else
        {
            // Any other character up to U+00FF is percent-encoded by its code value; for example,
            // a space becomes "%20".
            uri.Append(String.Format("%{0:X2}", (int)v));
        }
    }

    // A leading "//" after separator conversion means a UNC path, so only "file:" is prepended; a
    // relative path gets no scheme at all.
    if (uri.Length >= 2 && uri[0] == '/' && uri[1] == '/')
    {
// UNC path
uri.Insert(0, "file:");
    }
    else if (Path.IsPathRooted(filePath))
    {
// local path (e.g. c:\foo)
uri.Insert(0, "file:///");
    }

    return uri.ToString();
}
   }
}
