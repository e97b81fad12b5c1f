/*
 * Classifies a piece of clipboard text into a clip object. ResolveClipFromText runs its checks in
 * a fixed order, and the first match wins: empty, whitespace-only, too long, the no-rights
 * sentinel, then e-mail, web address, timestamp and GUID, with plain text as the fallback. The
 * static regex tests also work on their own. The timestamp test depends on
 * RegisteredTimestampPatterns being set on the instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Timestamps;
using DorsaTia.Logic.Types;

namespace DorsaTia.Logic.Engine
{
    public abstract class ClipboardManagerBase
    {
        #region Fields

        /// <summary>
        /// ResolveClipFromText compares this with text.Length, so it counts characters. Text of
        /// 131072 characters still passes, while 131073 becomes ClipTooLarge.
        /// </summary>
        protected const int ClipTooLargeLimitInBytes = 131072; // 128 kb
        /// <summary>
        /// Text equal to this sentinel becomes a ClipManualRead that shows the short caption below
        /// instead of the sentinel itself.
        /// </summary>
        protected const string NoRightsToReadClipboardInfo = "~ NoRightsToReadClipboardInfo ~";
        protected const string NoRightsToReadClipboardInfoShort = @"Click/tap here";

        ICollection<ITimestampPattern> _timestampPatterns;

        #endregion Fields

        protected ClipboardManagerBase()
        {
        }

        #region Properties

        public ICollection<ITimestampPattern> RegisteredTimestampPatterns
        {
            get { return _timestampPatterns; }
            set { _timestampPatterns = value; }
        }

        #endregion Properties

        #region Methods

        public static bool IsAsciiBased(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // True only if every character falls in one of the listed Latin or symbol Unicode
            // blocks; null or empty text gives false. The result picks the web-address pattern.
            var regexAscii = new Regex(
                @"^[\p{IsBasicLatin}\p{IsLatin-1Supplement}\p{IsLatinExtended-A}\p{IsLatinExtended-B}\p{IsSpacingModifierLetters}\p{IsLetterlikeSymbols}]*$", // Complete Latin Character Code Sets in Unicode
                RegexOptions.IgnoreCase);

            return regexAscii.IsMatch(text);
        }

        public static bool IsValidWwwAddress(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // Latin text gets the strict pattern that needs a scheme, a www or ftp host and a 2 to
            // 5 letter or xn-- top-level part; other text uses the same pattern with letters of any
            // script.
            var pattern = IsAsciiBased(text)
                ? @"^(https?|ftp|news|telnet)://(?:www|ftp)[-a-z0-9]*(?:[\.][-a-z0-9]+)*(?:\.(?:xn--[-a-z0-9]+|[a-z]{2,5}))\b$"
                : @"^(https?|ftp|news|telnet)://(?:www|ftp)[-\p{L}0-9]*(?:[\.][-\p{L}0-9]+)*(?:\.(?:xn--[-a-z0-9]+|\p{L}{2,5}))\b$";

            var regexWww = new Regex(
                pattern,
                RegexOptions.IgnoreCase);

            return regexWww.IsMatch(text);
        }

        public static bool IsValidEmailAddress(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // regex pattern for unicode E-Mail addys
            const string pattern = @"^(?:[a-zA-Z0-9\p{L}!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9\p{L}!#$%&'*+/=?^_`{|}~-]+)*|\""(?:[\x01-\x08\x0b\x0c\x0e-\x1f\x21\x23-\x5b\x5d-\x7f]|\\[\x01-\x09\x0b\x0c\x0e-\x7f])*\"")\@(?:(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9\p{L}])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9\p{L}])?|\[(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?|[a-zA-Z0-9-]*[a-zA-Z0-9\p{L}]:(?:[\x01-\x08\x0b\x0c\x0e-\x1f\x21-\x5a\x53-\x7f]|\\[\x01-\x09\x0b\x0c\x0e-\x7f])+)\])$";

            var regexEmail = new Regex(
                pattern,
                RegexOptions.IgnoreCase);

            return regexEmail.IsMatch(text);
        }

        public static bool IsGuid(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // Accepts the 8-4-4-4-12 hex layout with or without braces. Each brace is optional on
            // its own, so a brace on only one side also matches.
            var regexGuid = new Regex(
                @"^(\{{0,1}(([a-fA-F0-9]){8}-([a-fA-F0-9]){4}-([a-fA-F0-9]){4}-([a-fA-F0-9]){4}-([a-fA-F0-9]){12})\}{0,1})$",
                RegexOptions.IgnoreCase);

            return regexGuid.IsMatch(text);
        }

        protected IClip ResolveClipFromText(string text)
        {
            var stringDorsaTia = new StringDorsaTia(text);

            if (string.IsNullOrEmpty(text))
                return new ClipEmpty();

            if (string.IsNullOrWhiteSpace(text))
                return new ClipWhiteSpace();

            if (text.Length > ClipTooLargeLimitInBytes)
                return new ClipTooLarge();

            if (text == NoRightsToReadClipboardInfo)
                return new ClipManualRead(NoRightsToReadClipboardInfoShort, GetStringManualModeInfoLong());
            
            if (IsValidEmailAddress(stringDorsaTia.ToString()))
                return new ClipEmail(ClipBoardUtils.DataFormatUnicode, stringDorsaTia, string.Empty);

            if (IsValidWwwAddress(stringDorsaTia.ToString()))
                return new ClipWww(ClipBoardUtils.DataFormatUnicode, stringDorsaTia, string.Empty);

            if (IsCurrentClipTextATimestamp(stringDorsaTia.ToString()))
                return new ClipTimestamp(ClipBoardUtils.DataFormatUnicode, stringDorsaTia, string.Empty);

            if (IsGuid(stringDorsaTia.ToString()))
                return new ClipGuid(ClipBoardUtils.DataFormatUnicode, stringDorsaTia, null);

            return new ClipText(ClipBoardUtils.DataFormatUnicode, stringDorsaTia, string.Empty);
        }

        /// <summary>
        /// Returns empty in this base, so a ClipManualRead built here carries no long text unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual string GetStringManualModeInfoLong()
        {
            return string.Empty;
        }


        bool IsCurrentClipTextATimestamp(string currentClipText)
        {
            // With no patterns registered, whether null or an empty collection, no text is ever
            // classed as a timestamp; otherwise one matching pattern is enough.
            if ((RegisteredTimestampPatterns == null)
            || (RegisteredTimestampPatterns.Count < 1))
                return false;

            return RegisteredTimestampPatterns.Any(pattern => Timestamper.IsTimestampOfGivenTimestampPattern(currentClipText, pattern.Pattern));
        }

        #endregion Methods
    }
}
