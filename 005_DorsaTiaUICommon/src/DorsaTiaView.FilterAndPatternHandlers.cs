/*
 * Event handlers for the window's filter, clip, GUID and timestamp controls turn clicks and
 * mouse-ups into awaited calls on Controller, which does the model work. The handlers only read
 * the last copied clip, GUID or timestamp, update the filter button images and move focus. Each
 * item handler skips the model call when its getter returns null. A filter reset clears both
 * filter displays and refocuses the page list even when Controller is null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using DorsaTia.Win.Common;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.UI.Common {
 public abstract partial class DorsaTiaView : Window {
  /// <summary>
  /// Asks the model for a custom GUID with a null argument once the window has loaded.
  /// </summary>
  async private void Window_Loaded(object sender, RoutedEventArgs e) {
   await Controller.ModelGenerateCustomGuidAsync(null);
  }

  async private void CurrentClipContentProxy_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
   var clip = GetLastCopiedClip();
   if (clip != null) {
    await Controller.ModelPasteClipAsync(clip, CurrentClipboardSource.MisanixTyperclip);
   }
  }

  /// <summary>
  /// The popup closes first, so it shuts even when the chosen type equals the current one and the
  /// method returns early.
  /// </summary>
  async protected void ClipTypeFilterButton_Clicked(object sender, RoutedEventArgs e) {
   TypeFilterPopupProxy.IsOpen = false;
   var button = (ImageButton)sender;
   // The button's Tag must hold a ClipType member name; Enum.Parse throws for any other text.
   var clipType = (ClipType)Enum.Parse(typeof(ClipType), button.Tag.ToString());
   if (clipType == _currentClipType) {
    return;
   }
   ClipTypeFilterProxy.ImageSourceNormal = GetClipTypeFilterImage(clipType, false);
   ClipTypeFilterProxy.ImageSourcePressed = GetClipTypeFilterImage(clipType, true);
   await Controller.ModelSetClipTypeFilterAsync(clipType);
  }

  /// <summary>
  /// Returns false when Controller is null, but the displays are still cleared and focus still
  /// moves to the list.
  /// </summary>
  async private Task<bool> ResetAllFiltersAsync() {
   var result = false;
   if (Controller != null) {
    result = await Controller.ModelResetAllFiltersAsync();
   }
   ClearClipTypeFilterDisplay(true);
   ClearTextFilterDisplay(true);
   SetFocusOnCurrentPageListView();
   return result;
  }

  async protected void ResetFiltersButtonProxy_Clicked(object sender, RoutedEventArgs e) {
   await ResetAllFiltersAsync();
  }

  async private void GuidContentProxy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
   var pattern = GetLastCopiedGuid();
   if (pattern != null) {
    await Controller.ModelGuidShouldBeCurrentClipboardAsync(pattern);
   }
  }

  /// <summary>
  /// The right button removes the pattern, while the left button handler above makes it the current
  /// clipboard.
  /// </summary>
  async private void GuidContentProxy_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
   var pattern = GetLastCopiedGuid();
   if (pattern != null) {
    await Controller.ModelRemoveGuidPatternAsync(pattern);
   }
  }

  async private void GuidCopyAndPasteProxy_Clicked(object sender, RoutedEventArgs e) {
   var pattern = GetLastCopiedGuid();
   if (pattern != null) {
    await Controller.ModelGuidShouldBeCurrentClipboardAndPastedAsync(pattern);
   }
  }

  async private void GuidPasteProxy_Clicked(object sender, RoutedEventArgs e) {
   var pattern = GetLastCopiedGuid();
   if (pattern != null) {
    await Controller.ModelGuidShouldBePastedAsync(pattern);
   }
  }

  async private void TimestampContentProxy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
   var pattern = GetLastCopiedTimestamp();
   if (pattern != null) {
    await Controller.ModelTimestampShouldBeCurrentClipboardAsync(pattern);
   }
  }

  async private void GenerateGuidButtonProxy_Clicked(object sender, RoutedEventArgs e) {
   await Controller.ModelGenerateGuidAsync();
  }

  /// <summary>
  /// When clearFilter is true, filterString is ignored and the text filter is reset instead.
  /// </summary>
  async protected Task ExecuteTextFilterAsync(string filterString, bool clearFilter) {
   if (clearFilter) {
    await Controller.ModelResetTextFilterAsync(true);
   } else {
    await Controller.ModelSetTextFilterAsync(filterString);
   }
  }

  /// <summary>
  /// Returns the model's result from a reset called with true, the same call ExecuteTextFilterAsync
  /// makes on its clear path.
  /// </summary>
  async protected Task<bool> ClearTextFiltersAsync() {
   return await Controller.ModelResetTextFilterAsync(true);
  }

  async public Task ShowAndSwitchToPageAsync(DorsaTiaPage page) {
   // The window is shown and activated for every page value, before the page check below.
   Show();
   TryToActivate();
   // None and Unchanged mean show the window only; a request for the page already shown makes no model call.
   if (page != DorsaTiaPage.None && page != DorsaTiaPage.Unchanged && page != CurrentPage) {
    await Controller.ModelSwitchToPageAsync(page);
   }
  }
 }

}
