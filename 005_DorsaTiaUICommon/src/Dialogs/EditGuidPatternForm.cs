using System;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;

namespace DorsaTia.UI.Common.Dialogs
{
    /// <summary>
    /// Edits a GUID pattern and its name; pass null to create one.
    /// </summary>
    public class EditGuidPatternForm : TextFieldsForm
    {
        public EditGuidPatternForm(IPattern pattern)
            : base(TryGetExample, "Pattern", pattern?.Pattern, "Name", (pattern as GuidPattern)?.FriendlyName)
        {
        }

        /// <summary>
        /// A prefix GenerateCustomGuid cannot produce gives the generator's no-match message, which
        /// is no GUID.
        /// </summary>
        private static bool TryGetExample(string pattern, out string example)
        {
            example = new GuidGenerator().GenerateCustomGuidExample(pattern);
            return Guid.TryParse(example, out _);
        }

        public IGuidPattern GuidPattern
        {
            get { return new GuidPattern(Values[0], Values[1]); }
        }
    }
}
