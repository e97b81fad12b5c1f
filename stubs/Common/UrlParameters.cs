// Part of the stand-ins for the Facebook C# SDK and Dropbox.Api (not served here): reads the key=value pairs of a URL's query and fragment.
using System;
using System.Collections.Generic;

namespace Stubs
{
    internal static class UrlParameters
    {
        public static Dictionary<string, string> Parse(string text)
        {
            var values = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var part in text.Split(new[] { '&', '?', '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(new[] { '=' }, 2);
                values[Unescape(pair[0])] = pair.Length > 1 ? Unescape(pair[1]) : string.Empty;
            }
            return values;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
