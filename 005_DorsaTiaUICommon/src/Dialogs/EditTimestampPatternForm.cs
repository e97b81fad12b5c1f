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
            : base("Pattern", pattern?.Pattern, "Name", (pattern as TimestampPattern)?.FriendlyName)
        {
        }

        public ITimestampPattern TimestampPattern
        {
            get { return new TimestampPattern(Values[0], Values[1]); }
        }
    }
}
