/*
 * Adds window actions that hand the timestamp pattern for obsolete clips to the controller, plus
 * one that brings a page back before hiding views. Each timestamp method asks
 * GetTimestampForObsoleteClips for a pattern and does nothing when it returns null. The three
 * differ only in the controller call that follows: making the pattern the current clipboard, doing
 * that and pasting, or pasting only.
 */
using DorsaTia.Logic;
using DorsaTia.Logic.Timestamps;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DorsaTia.UI.Common
{
    public abstract partial class DorsaTiaView : Window
    {
        #region Timestamps

        /// <summary>
        /// Being async void, these methods cannot be awaited and their exceptions cannot be caught
        /// by callers; each returns to its caller at the first await.
        /// </summary>
        public async void AddObsoleteTimestampIfExists()
        {
            ITimestampPattern timestampForObsoletedClips = GetTimestampForObsoleteClips();
            if (timestampForObsoletedClips != null)
            {
                await Controller.ModelTimestampShouldBeCurrentClipboardAsync(timestampForObsoletedClips);
            }
        }

        public async void AddObsoleteTimestampAndPasteIfExists()
        {
            ITimestampPattern timestampForObsoletedClips = GetTimestampForObsoleteClips();
            if (timestampForObsoletedClips != null)
            {
                await Controller.ModelTimestampShouldBeCurrentClipboardAndPastedAsync(timestampForObsoletedClips);
            }
        }

        public async void AddObsoleteTimestampIfExistsAndPaste()
        {
            ITimestampPattern timestampForObsoletedClips = GetTimestampForObsoleteClips();
            if (timestampForObsoletedClips != null)
            {
                await Controller.ModelTimestampShouldBePastedAsync(timestampForObsoletedClips);
            }
        }

        #endregion

        #region HideAndShowView

        public async Task HideOrDeactivateViewsAndReturnToPageAsync(DorsaTiaPage dorsaTiaPage)
        {
            // The page is shown first when the window is inactive or on another page, and that
            // show finishes before hiding starts.
            if (!IsActive || CurrentPage != dorsaTiaPage)
            {
                await ShowViewAsync(dorsaTiaPage);
            }
            // Runs in every case, including when no page had to be shown.
            await Controller.ModelHideOrDeactivateViewsAsync();
        }

        #endregion
    }
}
