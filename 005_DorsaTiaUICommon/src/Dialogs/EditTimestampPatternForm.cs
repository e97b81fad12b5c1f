using System;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Timestamps;

namespace DorsaTia.UI.Common.Dialogs
{
    /// <summary>
    /// Edits a timestamp pattern and its name; pass null to create one.
    /// </summary>
    public class EditTimestampPatternForm : TextFieldsForm
    {
        public EditTimestampPatternForm(IPattern pattern)
            : base(TryGetExample, "Pattern", pattern?.Pattern, "Name", (pattern as TimestampPattern)?.FriendlyName)
        {
        }

        /// <summary>
        /// An empty pattern, one DateTime cannot format with, or one that formats to nothing gives
        /// no example.
        /// </summary>
        private static bool TryGetExample(string pattern, out string example)
        {
            try
            {
                example = new TimestampPattern(pattern, null).Example;
                return !string.IsNullOrEmpty(example);
            }
            catch (ArgumentException ex)
            {
                example = ex.Message;
            }
            catch (FormatException ex)
            {
                example = ex.Message;
            }
            return false;
        }

        public ITimestampPattern TimestampPattern
        {
            get { return new TimestampPattern(Values[0], Values[1]); }
        }
    }
}
