/*
 * Opens modal WinForms dialogs for editing timestamp and GUID patterns. An optional existing
 * pattern goes in, and the edited pattern comes back.
 */
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Core.Services;
using DorsaTia.Logic.Timestamps;
using DorsaTia.UI.Common.Dialogs;
using System.Windows.Forms;

namespace DorsaTia.Windows.Desktop.Services
{
    public class PatternDesktopService : IPatternService
    {
        public ITimestampPattern ShowEditTimestampPatternDialog(IPattern timestampPattern = null)
        {
            using (var dialog = new EditTimestampPatternForm(timestampPattern))
            {
                // Cancelling or closing gives a result other than OK, so the method returns null.
                // The using block disposes the form only after its pattern has been read.
                if (dialog.ShowDialog() != DialogResult.OK) return null;
                return dialog.TimestampPattern;
            }
        }

        public IGuidPattern ShowEditGuidPatternDialog(IPattern guidPattern = null)
        {
            using (var dialog = new EditGuidPatternForm(guidPattern))
            {
                if (dialog.ShowDialog() != DialogResult.OK) return null;
                return dialog.GuidPattern;
            }
        }
    }
}
