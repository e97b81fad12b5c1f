using System.Globalization;

/// <summary>
/// Stand-in for a hidden-string helper: the strings are not decoded, each id is returned as
/// invariant decimal text.
/// </summary>
public static class StringResolver
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
