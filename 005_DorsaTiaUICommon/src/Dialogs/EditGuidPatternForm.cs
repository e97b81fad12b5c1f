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
            : base("Pattern", pattern?.Pattern, "Name", (pattern as GuidPattern)?.FriendlyName)
        {
        }

        public IGuidPattern GuidPattern
        {
            get { return new GuidPattern(Values[0], Values[1]); }
        }
    }
}
