using System.Globalization;

namespace DorsaTia.UI.Common
{
    /// <summary>
    /// Stand-in for the hidden-string helper: returns the id as invariant decimal text.
    /// </summary>
    internal static class h
    {
        internal static string dl(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
