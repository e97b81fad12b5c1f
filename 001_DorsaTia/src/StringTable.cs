using System.Globalization;

/// <summary>
/// Stand-in for the program's hidden-string table: the strings are not decoded, each id is
/// returned as invariant decimal text.
/// </summary>
public static class StringTable
{
    public static string vt(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string kr(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
