using System.Globalization;

/// <summary>
/// Stand-in for a hidden-string helper: the strings are not decoded, each id is returned as
/// invariant decimal text.
/// </summary>
public static class LocalizedStrings
{
    public static string asu(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
