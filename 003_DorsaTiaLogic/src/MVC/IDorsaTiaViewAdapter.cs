namespace DorsaTia.Logic.MVC
{
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading.Tasks;
  using DorsaTia.AppBase;
  using DorsaTia.Logic.Base;
  using static DorsaTia.Logic.ControlsBase.FilterTimeBase;
  using DorsaTia.Logic.Guids;
  using DorsaTia.Logic.Timestamps;

  /// <summary>
  /// The viewadapter interface.
  /// </summary>
  [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1621:DocumentationTextMustBeginWithACapitalLetter", Justification = "Reviewed. Suppression is OK here.")]
  public interface IDorsaTiaViewAdapter
  {
    #region Methods
    #region Other

    /// <summary>
    /// Gets the DorsaTia settings. This is provided as a model thing because ViewModels should not retrieve the settings directly from the platform specific resources.
    /// </summary>
    /// <value>
    /// The DorsaTia settings.
    /// </value>
    IDorsaTiaSettings DorsaTiaSettings { get; }

    /// <summary>
    /// Hides the views.
    /// </summary>
    Task ModelHideViewsAsync();

    /// <summary>
    /// Hides a view on single mode or deactivates views when 3D mode is used.
    /// </summary>
    Task ModelHideOrDeactivateViewsAsync();

    /// <summary>
    /// Refreshes the specified views.
    /// </summary>
    Task ModelRefreshAsync(List<DorsaTiaPage> pages);

    /// <summary>
    /// Minimizes the views.
    /// </summary>
    void ModelMinimizeViews();

    /// <summary>
    /// Makes the shortcut help textbox either expanded or not.
    /// </summary>
    /// <param name="expanded">if set to <c>true</c> [expanded].</param>
    void ModelSetShortcutsHelpExpanded(bool expanded);

    /// <summary>
    /// Toggles the views.
    /// </summary>
    void ModelToggleViews();

    /// <summary>
    /// Sets the clipboard auto monitoring.
    /// </summary>
    /// <param name="on">
    /// if set to <c>true</c> turn clipboard monitoring on.
    /// </param>
    void ModelSetClipboardAutoMonitoring(bool on);

    /// <summary>
    /// Switches the clipboard monitoring.
    /// </summary>
    /// <param name="on">if set to <c>true</c> [on].</param>
    void ModelSwitchClipboardMonitoring(bool on);

    /// <summary>
    /// Switches the clipboard auto-register in history.
    /// </summary>
    /// <param name="on">
    /// if set to <c>true</c> [on].
    /// </param>
    void ModelSetHistoryRecording(bool on);

    /// <summary>
    /// Switches the clipboard auto-register in history on or off.
    /// </summary>
    void ModelToggleHistoryRecording();

    /// <summary>
    /// Writes the specified clip/text to the clipboard.
    /// </summary>
    /// <param name="clip">The clip.</param>
    /// <param name="clipSource">The clip source.</param>
    /// <param name="allowAuto">
    /// if set to <c>true</c> [allow auto].
    /// </param>
    Task ModelWriteToClipboardAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false);

    /// <summary>
    /// Writes the clip into the clipboard and pastes the item.
    /// </summary>
    /// <param name="clip">The clip.</param>
    /// <param name="clipSource">The clip source.</param>
    /// <param name="allowAuto">If set to <c>true</c>, the shift-key may modify the behavior if clipboard-monitoring / auto-registering in history is on.</param>
    Task ModelWriteToClipboardAndPasteItAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false);

    /// <summary>
    /// Reads the clipboard and fires.
    /// </summary>
    /// <param name="allowAuto">if set to <c>true</c> [allow auto].</param>
    Task ModelReadFromClipboardAndFireAsync(bool allowAuto = false);

    /// <summary>
    /// Pastes the specified clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    /// <param name="clipSource">The clip source.</param>
    Task ModelPasteClipAsync(IClip clip, CurrentClipboardSource clipSource);

    /// <summary>
    /// Pastes the current clipboard content.
    /// </summary>
    Task ModelPasteCurrentClipboardAsync();

    /// <summary>
    /// Clears the current clip.
    /// </summary>
    Task ModelClearCurrentClipAsync();

    /// <summary>
    /// Deletes the history clips.
    /// </summary>
    /// <param name="clips">The clips.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
    Task ModelDeleteHistoryClipsAsync(ICollection<IClip> clips);

    /// <summary>
    /// Edits the current clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    Task ModelEditCurrentClipAsync(IClip clip);

    /// <summary>
    /// Edits the history clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    Task ModelEditHistoryClipAsync(IClip clip);

    /// <summary>
    /// Edits the favorite clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    Task ModelEditFavoriteClipAsync(IClip clip);
    
    /// <summary>
    /// Toggles the pin.
    /// </summary>
    /// <param name="clip">The clip.</param>
    Task ModelTogglePinAsync(IClip clip);

    /// <summary>
    /// Toggles the favorite clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    Task ModelToggleFavoriteClipAsync(IClip clip);

    /// <summary>
    /// Deletes the favorite clips.
    /// </summary>
    /// <param name="clips">The clips.</param>
    Task ModelDeleteFavoriteClips(ICollection<IClip> clips);

    /// <summary>
    /// Timestamps according to the patterns is applied to the clip in the system clipboard.
    /// </summary>
    /// <param name="timestampPattern">The timestamp pattern.</param>
    Task ModelTimestampShouldBeCurrentClipboardAsync(ITimestampPattern timestampPattern);

    /// <summary>
    /// Timestamps according to the patterns is applied to the clip in the system clipboard and the result is pasted.
    /// </summary>
    /// <param name="timestampPattern">The timestamp pattern.</param>
    Task ModelTimestampShouldBePastedAsync(ITimestampPattern timestampPattern);

    /// <summary>
    /// Timestamps according to the patterns is applied to the clip in the system clipboard and the result is pasted and put in the system clipboard.
    /// </summary>
    /// <param name="timestampPattern">The timestamp pattern.</param>
    Task ModelTimestampShouldBeCurrentClipboardAndPastedAsync(ITimestampPattern timestampPattern);

    /// <summary>
    /// Deletes the timestamp patterns.
    /// </summary>
    /// <param name="timestampPatterns">The timestamp pattern.</param>
    void ModelDeleteTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns);

    /// <summary>
    /// Removes the timestamp pattern.
    /// </summary>
    /// <param name="timestampPattern">The timestamp pattern.</param>
    Task ModelRemoveTimestampPatternAsync(ITimestampPattern timestampPattern);

    /// <summary>
    /// Clears the timestamps.
    /// </summary>
    Task ModelClearTimestampsAsync();

    /// <summary>
    /// Checks if we reached the timestamp pattern limits.
    /// </summary>
    /// <returns>A localized error message in case of limitation reached; otherwise an empty string.</returns>
    string ModelCheckTimestampPatternsLimitation();

    /// <summary>
    /// Adds the timestamp pattern.
    /// </summary>
    /// <param name="timestampPattern">The timestamp pattern.</param>
    Task ModelAddTimestampPatternAsync(ITimestampPattern timestampPattern);

    /// <summary>
    /// Checks if we reached the GUID pattern limits.
    /// </summary>
    /// <returns>A localized error message in case of limitation reached; otherwise an empty string.</returns>
    string ModelCheckGuidPatternsLimitation();

    /// <summary>
    /// Adds the GUID pattern.
    /// </summary>
    /// <param name="guidPattern">The GUID pattern.</param>
    Task ModelAddGuidPatternAsync(IGuidPattern guidPattern);
    
    /// <summary>
    /// Deletes the GUID patterns.
    /// </summary>
    /// <param name="guidPatterns">The GUID pattern.</param>
    Task ModelDeleteGuidPatternsAsync(ICollection<IGuidPattern> guidPatterns);

    /// <summary>
    /// Removes the GUID pattern.
    /// </summary>
    /// <param name="guidPattern">The GUID pattern.</param>
    Task ModelRemoveGuidPatternAsync(IGuidPattern guidPattern);

    /// <summary>
    /// Clears the GUID patterns.
    /// </summary>
    Task ModelClearGuidPatternsAsync();

    /// <summary>
    /// Generates the GUID and puts it in the system clipboard.
    /// </summary>
    Task ModelGenerateGuidAsync();

    /// <summary>
    /// Generates the custom GUID.
    /// </summary>
    /// <param name="pattern">The pattern.</param>
    Task ModelGenerateCustomGuidAsync(IGuidPattern pattern);

    /// <summary>
    /// GUIDs according to the pattern is put in system clipboard.
    /// </summary>
    /// <param name="guidPattern">The GUID pattern.</param>
    Task ModelGuidShouldBeCurrentClipboardAsync(IGuidPattern guidPattern);

    /// <summary>
    /// GUIDs according to the pattern is put in system clipboard and pasted.
    /// </summary>
    /// <param name="guidPattern">The GUID pattern.</param>
    Task ModelGuidShouldBePastedAsync(IGuidPattern guidPattern);

    /// <summary>
    /// GUIDs according to the pattern is put in system clipboard, pasted, and put again in the system clipboard.
    /// </summary>
    /// <param name="guidPattern">The GUID pattern.</param>
    Task ModelGuidShouldBeCurrentClipboardAndPastedAsync(IGuidPattern guidPattern);

    /// <summary>
    /// Switches the page.
    /// </summary>
    /// <param name="page">The page.</param>
    Task ModelSwitchToPageAsync(DorsaTiaPage page);

    /// <summary>
    /// Goes to the next page.
    /// </summary>
    Task ModelGoToNextPageAsync();

    /// <summary>
    /// Goes to the previous page.
    /// </summary>
    Task ModelGoToPreviousPageAsync();

    /// <summary>
    /// Refreshes views after all filter were reset.
    /// </summary>
    /// <returns>If a refresh was done, returns true; otherwise false.</returns>
    Task<bool> ModelResetAllFiltersAsync();

    /// <summary>
    /// Sets the text filter.
    /// </summary>
    /// <param name="textFilter">The text filter.</param>
    Task ModelSetTextFilterAsync(string textFilter);

    /// <summary>
    /// Resets the text filter.
    /// </summary>
    /// <param name="refreshViews">if set to <c>true</c> [refresh views].</param>
    /// <returns>True if views had to be refreshed; otherwise false.</returns>
    Task<bool> ModelResetTextFilterAsync(bool refreshViews);

    /// <summary>
    /// Sets the favorites filter.
    /// </summary>
    Task ModelSetFavoritesFilterAsync();

    /// <summary>
    /// Resets the favorites filter.
    /// </summary>
    /// <param name="refreshViews">
    /// if set to <c>true</c> [refresh views].
    /// </param>
    /// <returns>
    /// True if views had to be refreshed; otherwise false.
    /// </returns>
    Task<bool> ModelResetFavoritesFilterAsync(bool refreshViews);

    /// <summary>
    /// Sets the clip type filter.
    /// </summary>
    /// <param name="clipType">Type of the clip.</param>
    Task ModelSetClipTypeFilterAsync(ClipType clipType);

    /// <summary>
    /// Resets the clip type filter.
    /// </summary>
    /// <param name="refreshViews">if set to <c>true</c> [refresh views].</param>
    /// <returns>
    /// True if views had to be refreshed; otherwise false.
    /// </returns>
    Task<bool> ModelResetClipTypeFilterAsync(bool refreshViews);

    /// <summary>
    /// Sets the time filter.
    /// </summary>
    /// <param name="timeFilter">The time filter.</param>
    Task ModelSetTimeFilter(TimeFilterValues timeFilter);

    /// <summary>
    /// Resets the time filter.
    /// </summary>
    /// <param name="refreshViews">if set to <c>true</c> [refresh views].</param>
    /// <returns>
    /// True if views had to be refreshed; otherwise false.
    /// </returns>
    Task<bool> ModelResetTimeFilterAsync(bool refreshViews);

    /// <summary>
    /// Saves this instance.
    /// </summary>
    Task ModelSaveAsync();
    
    /// <summary>
    /// Loads this instance.
    /// </summary>
    Task ModelLoadAsync();

    /// <summary>
    /// Switches window mode between standard and container mode.
    /// </summary>
    void ModelSetWindowMode(bool standardWindowMode);

    /// <summary>
    /// Switches between 2D and 3D mode.
    /// </summary>
    void ModelSwitch2D3D();

    /// <summary>
    /// Sets whether the window stays on top.
    /// </summary>
    void ModelSetStayOnTop(bool stayOnTop);

    /// <summary>
    /// Applies the configuration.
    /// </summary>
    void ModelApplyConfigurationAsync();

    /// <summary>
    /// Gets the clip belonging to the hotkey.
    /// </summary>
    /// <param name="numericHotkey">The numeric hotkey.</param>
    /// <returns>A clip matching the numeric hotkey.</returns>
    IClip ModelNumericHotKeyToClip(int numericHotkey);

    /// <summary>
    /// Gets the timestamp pattern belonging to the hotkey.
    /// </summary>
    /// <param name="numericHotkey">The numeric hotkey.</param>
    /// <returns>A timestamp pattern matching the numbered hotkey.</returns>
    ITimestampPattern ModelNumericHotKeyToTimestampPattern(int numericHotkey);

    /// <summary>
    /// Gets the GUID pattern belonging to the hotkey.
    /// </summary>
    /// <param name="numericHotkey">The numeric hotkey.</param>
    /// <returns>A GUID pattern matching the numbered hotkey.</returns>
    IGuidPattern ModelNumericHotKeyToGuidPattern(int numericHotkey);

    /// <summary>
    /// Checks if the limit of the given page has already been reached.
    /// </summary>
    /// <param name="collectionPage">
    /// The collection page.
    /// </param>
    /// <returns>
    /// True if limit has been reached; otherwise false.
    /// </returns>
    bool ModelLimitationReached(DorsaTiaPage collectionPage);

    /// <summary>
    /// Gets the limit string of the given page.
    /// </summary>
    /// <param name="collectionPage">
    /// The collection page.
    /// </param>
    /// <returns>
    /// The limit string of the given page.
    /// </returns>
    string ModelGetLimitationString(DorsaTiaPage collectionPage);

    /// <summary>
    /// Clears the history.
    /// </summary>
    Task ModelClearHistoryAsync();

    /// <summary>
    /// Clears the favorites.
    /// </summary>
    Task ModelClearFavoritesAsync();

    /// <summary>
    /// A view is asked to close; it stays open, so the data is saved and the views hidden.
    /// </summary>
    Task ModelOnWindowClosingAsync();

    /// <summary>
    /// A view has closed; the data is saved.
    /// </summary>
    Task ModelOnWindowClosedAsync();
    #endregion
    #endregion
  }
}
