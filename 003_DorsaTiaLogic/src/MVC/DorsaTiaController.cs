/*
 * Connects one model to a list of views as the go-between in a model-view-controller setup. Calls
 * prefixed "Views" fan a request out to every registered view, either concurrently through
 * Task.WhenAll, one view after another with await, or only to the first view for dialogs that need
 * a single answer. Calls prefixed "Model" hand the request to the model, mostly by returning its
 * task unchanged. The constructor attaches itself to the model and to each view, so the model and
 * views can call back. Views leave through their ViewClosed event, and AllViewsClosed fires once
 * the list is empty. The viewsShown flag and the delay stopwatch are shared by the show, hide and
 * toggle calls so that a toggle right after a hide is ignored.
 */
namespace DorsaTia.Logic.MVC
{
  using Base;
  using DorsaTia.AppBase;
  using ControlsBase;
  using Exceptions;
  using Guids;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading.Tasks;
  using Timestamps;
  /// <summary>
  /// Implements both adapter interfaces so the model and the views talk to each other only through
  /// this object.
  /// </summary>
  public class DorsaTiaController : IDorsaTiaModelAdapter, IDorsaTiaViewAdapter
  {
    #region Fields
    /// <summary>
    /// Set once in the constructor; after the null check it is never null.
    /// </summary>
    private readonly IDorsaTiaModel model;
    /// <summary>
    /// Owned list, filled only through RegisterView and emptied through UnregisterView; list order
    /// decides which view is views[0] for dialogs.
    /// </summary>
    private readonly IList<IDorsaTiaView> views;
    /// <summary>
    /// Measures the time since the last ViewsHide so that ViewsToggleAsync can ignore a toggle that
    /// comes too soon after it.
    /// </summary>
    private readonly Stopwatch delay;
    private bool viewsShown;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Requires a non-null model and a non-null, non-empty views collection; each view is copied
    /// into the internal list through RegisterView, so every view gets the adapter and the close
    /// handler.
    /// </summary>
    public DorsaTiaController(IDorsaTiaModel model, ICollection<IDorsaTiaView> views)
    {
      if (null == model)
      {
        throw new DorsaTiaException("model param is invalid");
      }
      this.model = model;
      // Gives the model its way back into this controller before any view is registered.
      this.model.SetDorsaTiaModelAdapter(this);
      if (null == views)
      {
        throw new DorsaTiaException("views param is invalid");
      }
      this.views = new List<IDorsaTiaView>();
      // The count check runs after the list is created, so an empty collection throws before
      // anything is added.
      if (views.Count == 0)
      {
        throw new DorsaTiaException("views param is invalid");
      }
      foreach (IDorsaTiaView view in views)
      {
        RegisterView(view);
      }
      this.delay = new Stopwatch();
    }
    #endregion Constructors

    #region Events
    /// <summary>
    /// Raised by UnregisterView once the last view has been removed.
    /// </summary>
    public event EventHandler AllViewsClosed;
    /// <summary>
    /// Raised by ModelSwitch2D3D with a null EventArgs; nothing in the model is called for this
    /// switch.
    /// </summary>
    public event EventHandler View2D3DSwitched;
    #endregion Events

    #region Controller properties
    public IList<IDorsaTiaView> Views { get { return this.views; } }
    public bool ViewsShown { get { return this.viewsShown; } private set { this.viewsShown = value; } }
    /// <summary>
    /// True if at least one view reports being the active window; false when no views are
    /// registered.
    /// </summary>
    public bool ViewsActive { get { return Views.Any(view => view.IsActiveWindow); } }
    public IDorsaTiaSettings DorsaTiaSettings { get { return this.model.DorsaTiaSettings; } }
    #endregion Controller properties

    #region Controller methods
    /// <summary>
    /// Shows all views concurrently and marks them shown only after every ShowViewAsync task has
    /// finished.
    /// </summary>
    public async Task ViewsShowAsync(DorsaTiaPage page)
    {
      await Task.WhenAll(this.views.Select(view => view.ShowViewAsync(page)));
      ViewsShown = true;
    }
    /// <summary>
    /// Restarts the stopwatch from zero so that ViewsToggleAsync can measure how long ago the views
    /// were hidden.
    /// </summary>
    public void ViewsHide()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.HideView();
      }
      ViewsShown = false;
      delay.Reset();
      delay.Start();
    }
    /// <summary>
    /// Reads and then clears the time since the last hide, so each toggle uses that time only once.
    /// </summary>
    public async Task ViewsToggleAsync()
    {
      this.delay.Stop();
      long time = this.delay.ElapsedMilliseconds;
      this.delay.Reset();
      if (this.ViewsShown)
      {
        ViewsHide();
      }
      else
      {
        // Example: hide, then toggle 300 ms later: time is 300, so nothing is shown and the
        // stopwatch stays reset. A second toggle then reads 0 and shows the views. A toggle with
        // no earlier hide also reads 0 and shows them.
        if ((time == 0) || (time > 500))
        {
          // Unchanged asks the views to keep whatever page they already have.
          await ViewsShowAsync(DorsaTiaPage.Unchanged);
        }
      }
    }
    public void ViewsMinimize()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.Minimize();
      }
    }
    public void ViewsToggleMinimize()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ToggleMinimize();
      }
    }
    /// <summary>
    /// Awaits each view in turn, so the second view starts only after the first has finished.
    /// </summary>
    public async Task ViewsToggleDeactivateAsync(DorsaTiaPage page)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.ToggleDeactivateAsync(page);
      }
    }
    public void ViewsBringToFront(DorsaTiaPage page)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.BringToFrontAsync(page);
      }
    }
    public void ViewsSet2D3DSwitcherVisibility(bool visible)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.Set2D3DSwitcherVisibility(visible);
      }
    }
    public void ViewsDisplayClipboardAutoMonitoringState(bool active)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.DisplayClipboardAutoMonitoringState(active);
      }
    }
    public void ViewsDisplayHistoryRecordingState(bool active)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.DisplayHistoryRecordingState(active);
      }
    }
    /// <summary>
    /// The model filters first so that the filtered history and favorites lists it hands over
    /// already match the current filters; the unfiltered counts are passed along beside them.
    /// </summary>
    public async Task ViewsDisplayCurrentPageAsync()
    {
      this.model.FilterCurrentPage();
      await Task.WhenAll(this.views.Select(view => view.DisplayCurrentPageAsync(
        this.model.CurrentClipboard,
        this.model.HistoryFiltered,
        this.model.HistoryUnfilteredCount,
        this.model.FavoritesFiltered,
        this.model.FavoritesUnfilteredCount,
        this.model.TimestampPatterns,
        this.model.GuidPatterns)));
    }
    /// <summary>
    /// Only the current clipboard is sent, so no filtering step is needed here.
    /// </summary>
    public async Task ViewsDisplayCurrentClipAsync()
    {
      await Task.WhenAll(this.views.Select(view => view.DisplayCurrentClipAsync(this.model.CurrentClipboard)));
    }
    /// <summary>
    /// Same filter-then-display order as ViewsDisplayCurrentPageAsync, limited to the history list.
    /// </summary>
    public async Task ViewsDisplayHistoryAsync()
    {
      this.model.FilterHistory();
      await Task.WhenAll(this.views.Select(view => view.DisplayHistoryAsync(
        this.model.HistoryFiltered,
        this.model.HistoryUnfilteredCount)));
    }
    public async Task ViewsDisplayFavoritesAsync()
    {
      this.model.FilterFavorites();
      await Task.WhenAll(this.views.Select(view => view.DisplayFavoritesAsync(
        this.model.FavoritesFiltered,
        this.model.FavoritesUnfilteredCount)));
    }
    public async Task ViewsDisplayTimestampPatternsAsync()
    {
      this.model.FilterTimestampPatterns();
      await Task.WhenAll(this.views.Select(view => view.DisplayTimestampPatternsAsync(
        this.model.TimestampPatterns)));
    }
    public async Task ViewsDisplayGuidPatternsAsync()
    {
      this.model.FilterGuidPatterns();
      await Task.WhenAll(this.views.Select(view => view.DisplayGuidPatternsAsync(
        this.model.GuidPatterns)));
    }
    /// <summary>
    /// Does not touch the views; it returns the model's task. The overload taking a string is the
    /// one that passes text to the views.
    /// </summary>
    public Task ViewsDisplayTimeSavedAsync()
    {
      return this.model.DisplayTimeSavedAsync();
    }
    public void ViewsScrollListToTop()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ScrollListToTop();
      }
    }
    public void ViewsSwitchToPage(DorsaTiaPage page)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.SwitchToPage(page);
      }
    }
    public void ViewsMakeClipVisible(IClip clip, DorsaTiaPage page)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.MakeClipVisible(clip, page);
      }
    }
    /// <summary>
    /// The four filter display methods await each view one after another and read the matching
    /// filter value from the model for each call.
    /// </summary>
    public async Task ViewsDisplayTextFilterAsync()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.DisplayTextFilterAsync(this.model.TextFilter);
      }
    }
    public async Task ViewsDisplayFavoritesFilterAsync()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.DisplayFavoritesFilterAsync(this.model.FavoritesFilter);
      }
    }
    public async Task ViewsDisplayClipTypeFilterAsync()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.DisplayClipTypeFilterAsync(this.model.ClipTypeFilter);
      }
    }
    public async Task ViewsDisplayTimeFilterAsync()
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.DisplayTimeFilterAsync(this.model.TimeFilter);
      }
    }
    /// <summary>
    /// Tells every view whether at least one filter is set, awaiting them one after another.
    /// </summary>
    public async Task ViewsSignalAnyFilterIsActive(bool active)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.SignalAnyFilterIsActive(active);
      }
    }
    public void ViewsApplyStayOnTop(bool stayOnTop)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ApplyStayOnTop(stayOnTop);
      }
    }
    public void ViewsApplyWindowMode(bool standardWindowMode)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ApplyWindowMode(standardWindowMode);
      }
    }
    public void ViewsApplyShortcutsHelpExpanded(bool expanded)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ApplyShortcutsHelpExpanded(expanded);
      }
    }
    /// <summary>
    /// Passes the given text to each view in turn, awaiting each before the next.
    /// </summary>
    public async Task ViewsDisplayTimeSavedAsync(string timeSaved)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        await view.DisplayTimeSavedAsync(timeSaved);
      }
    }
    public void ViewsDisplayRandomUsage(string timeSavedPreview, string messageShort, string messageLong)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.DisplayRandomUsage(timeSavedPreview, messageShort, messageLong);
      }
    }
    public void ViewsNotifyMessage(string messageShort, string messageLong)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.NotifyMessage(messageShort, messageLong);
      }
    }
    /// <summary>
    /// Only the first registered view shows the edit form, so the user gets a single form even when
    /// several views exist.
    /// </summary>
    public Task ViewsShowEditClipFormAsync(IClip clip)
    {
      return this.views[0].ShowEditClipFormAsync(clip);
    }

    /// <summary>
    /// The answer comes from the first view alone; with no views registered, indexing views[0]
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public bool ViewsUserConfirmedDeletionOfHistoryClips(ICollection<IClip> clips, bool filtered)
    {
      return this.views[0].UserConfirmedDeletionOfHistoryClips(clips, filtered);
    }
    public bool ViewsUserConfirmedDeletionOfFavorites(ICollection<IClip> favorites)
    {
      return this.views[0].UserConfirmedDeletionOfFavorites(favorites);
    }
    public bool ViewsUserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns)
    {
      return this.views[0].UserConfirmedDeletionOfTimestampPatterns(timestampPatterns);
    }
    public bool ViewsUserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> guidPatterns)
    {
      return this.views[0].UserConfirmedDeletionOfGuidPatterns(guidPatterns);
    }
    /// <summary>
    /// The limitation message is shown by the first view only.
    /// </summary>
    public Task ViewsDisplayLimitationAsync(string message)
    {
      return this.views[0].DisplayLimitationAsync(message);
    }
    /// <summary>
    /// The three shortcut methods pass a press, a key-down or a release to every view in order.
    /// </summary>
    public void ViewsPressShortcut(DorsaTiaShortcut shortcut)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.PressShortcut(shortcut);
      }
    }
    public void ViewsDownShortcut(DorsaTiaShortcut shortcut)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.DownShortcut(shortcut);
      }
    }
    public void ViewsReleaseShortcut(DorsaTiaShortcut shortcut)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.ReleaseShortcut(shortcut);
      }
    }
    public void ViewsDisplayActiveApp(string appName)
    {
      foreach (IDorsaTiaView view in this.views)
      {
        view.DisplayActiveApp(appName);
      }
    }
    #endregion Controller methods

    #region Model methods
    /// <summary>
    /// From here on, most methods return the model's task unchanged, so the caller awaits the
    /// model's own work and sees its exceptions.
    /// </summary>
    public Task ModelHideViewsAsync()
    {
      return this.model.HideViewsAsync();
    }
    public Task ModelHideOrDeactivateViewsAsync()
    {
      return this.model.HideOrDeactivateViewsAsync();
    }
    /// <summary>
    /// The list names the pages the model is asked to refresh.
    /// </summary>
    public Task ModelRefreshAsync(List<DorsaTiaPage> pages)
    {
      return this.model.RefreshAsync(pages);
    }
    public void ModelMinimizeViews()
    {
      this.model.MinimizeViews();
    }
    public void ModelToggleViews()
    {
      this.model.ToggleViews();
    }
    public void ModelSwitchClipboardMonitoring(bool on)
    {
      this.model.SwitchClipboardMonitoring(on);
    }
    public void ModelToggleHistoryRecording()
    {
      this.model.ToggleHistoryRecording();
    }
    /// <summary>
    /// allowAuto defaults to false and is passed to the model unchanged; the same holds for the
    /// paste and read variants below.
    /// </summary>
    public Task ModelWriteToClipboardAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false)
    {
      return this.model.WriteToClipboardAsync(clip, clipSource, allowAuto);
    }
    public Task ModelWriteToClipboardAndPasteItAsync(IClip clip, CurrentClipboardSource clipSource, bool allowAuto = false)
    {
      return this.model.WriteToClipboardAndPasteItAsync(clip, clipSource, allowAuto);
    }
    public Task ModelReadFromClipboardAndFireAsync(bool allowAuto = false)
    {
      return this.model.ReadFromClipboardAndFireAsync(allowAuto);
    }
    public Task ModelPasteCurrentClipboardAsync()
    {
      return this.model.PasteCurrentClipboardAsync();
    }
    public Task ModelPasteClipAsync(IClip clip, CurrentClipboardSource clipSource)
    {
      return this.model.PasteClipAsync(clip, clipSource);
    }
    public Task ModelClearCurrentClipAsync()
    {
      return this.model.ClearCurrentClipboardAsync();
    }
    public Task ModelDeleteHistoryClipsAsync(ICollection<IClip> clips)
    {
      return this.model.DeleteHistoryClipsAsync(clips);
    }
    public Task ModelEditCurrentClipAsync(IClip clip)
    {
      return this.model.EditCurrentClipAsync(clip);
    }
    public Task ModelEditHistoryClipAsync(IClip clip)
    {
      return this.model.EditHistoryClipAsync(clip);
    }
    public Task ModelEditFavoriteClipAsync(IClip clip)
    {
      return this.model.EditFavoriteClipAsync(clip);
    }
    public Task ModelTogglePinAsync(IClip clip)
    {
      return this.model.TogglePinAsync(clip);
    }
    public Task ModelToggleFavoriteClipAsync(IClip clip)
    {
      return this.model.ToggleFavoriteClipAsync(clip);
    }
    public Task ModelDeleteFavoriteClips(ICollection<IClip> clips)
    {
      return this.model.DeleteFavoriteClipsAsync(clips);
    }
    public Task ModelTimestampShouldBeCurrentClipboardAsync(ITimestampPattern timestampPattern)
    {
      return this.model.TimestampShouldBeCurrentClipboardAsync(timestampPattern);
    }
    public Task ModelTimestampShouldBePastedAsync(ITimestampPattern timestampPattern)
    {
      return this.model.TimestampShouldBePastedAsync(timestampPattern);
    }
    public Task ModelTimestampShouldBeCurrentClipboardAndPastedAsync(ITimestampPattern timestampPattern)
    {
      return this.model.TimestampShouldBeCurrentClipboardAndPastedAsync(timestampPattern);
    }
    public void ModelDeleteTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns)
    {
      this.model.DeleteTimestampPatternsAsync(timestampPatterns);
    }
    public Task ModelRemoveTimestampPatternAsync(ITimestampPattern timestampPattern)
    {
      return this.model.RemoveTimestampPatternAsync(timestampPattern);
    }
    /// <summary>
    /// Returns the model's string unchanged; ModelCheckGuidPatternsLimitation does the same for
    /// GUID patterns.
    /// </summary>
    public string ModelCheckTimestampPatternsLimitation()
    {
      return this.model.CheckTimestampPatternsLimitation();
    }
    public Task ModelAddTimestampPatternAsync(ITimestampPattern timestampPattern)
    {
      return this.model.AddTimestampPatternAsync(timestampPattern);
    }
    public string ModelCheckGuidPatternsLimitation()
    {
      return this.model.CheckGuidPatternsLimitation();
    }
    public Task ModelAddGuidPatternAsync(IGuidPattern guidPattern)
    {
      return this.model.AddGuidPatternAsync(guidPattern);
    }
    public Task ModelDeleteGuidPatternsAsync(ICollection<IGuidPattern> guidPatterns)
    {
      return this.model.DeleteGuidPatternsAsync(guidPatterns);
    }
    public Task ModelRemoveGuidPatternAsync(IGuidPattern guidPattern)
    {
      return this.model.RemoveGuidPatternAsync(guidPattern);
    }
    public Task ModelGuidShouldBeCurrentClipboardAsync(IGuidPattern guidPattern)
    {
      return this.model.GuidShouldBeCurrentClipboardAsync(guidPattern);
    }
    public Task ModelGuidShouldBePastedAsync(IGuidPattern guidPattern)
    {
      return this.model.GuidShouldBePastedAsync(guidPattern);
    }
    public Task ModelGuidShouldBeCurrentClipboardAndPastedAsync(IGuidPattern guidPattern)
    {
      return this.model.GuidShouldBeCurrentClipboardAndPastedAsync(guidPattern);
    }
    public Task ModelSwitchToPageAsync(DorsaTiaPage page)
    {
      return this.model.SwitchToPageAsync(page);
    }
    public Task ModelGoToNextPageAsync()
    {
      return this.model.GoToNextPageAsync();
    }
    public Task ModelGoToPreviousPageAsync()
    {
      return this.model.GoToPreviousPageAsync();
    }
    /// <summary>
    /// The bool result is the model's own, passed back unchanged; the reset methods below work the
    /// same way, and refreshViews also goes through unchanged.
    /// </summary>
    public Task<bool> ModelResetAllFiltersAsync()
    {
      return this.model.ResetAllFiltersAsync();
    }
    public Task ModelSetTextFilterAsync(string textFilter)
    {
      return this.model.SetTextFilterAsync(textFilter);
    }
    public Task<bool> ModelResetTextFilterAsync(bool refreshViews)
    {
      return this.model.ResetTextFilterAsync(refreshViews);
    }
    public Task ModelSetFavoritesFilterAsync()
    {
      return this.model.SetFavoritesFilterAsync();
    }
    public Task<bool> ModelResetFavoritesFilterAsync(bool refreshViews)
    {
      return this.model.ResetFavoritesFilterAsync(refreshViews);
    }
    public Task ModelSetClipTypeFilterAsync(ClipType clipType)
    {
      return this.model.SetClipTypeFilterAsync(clipType);
    }
    public Task<bool> ModelResetClipTypeFilterAsync(bool refreshViews)
    {
      return this.model.ResetClipTypeFilterAsync(refreshViews);
    }
    public Task ModelSetTimeFilter(FilterTimeBase.TimeFilterValues timeFilter)
    {
      return this.model.SetTimeFilterAsync(timeFilter);
    }
    public Task<bool> ModelResetTimeFilterAsync(bool refreshViews)
    {
      return this.model.ResetTimeFilterAsync(refreshViews);
    }
    public Task ModelSaveAsync()
    {
      return this.model.SaveAsync();
    }
    public Task ModelLoadAsync()
    {
      return this.model.LoadAsync();
    }
    /// <summary>
    /// Raises View2D3DSwitched if anyone subscribed; the model is not called.
    /// </summary>
    public void ModelSwitch2D3D()
    {
      if (this.View2D3DSwitched != null)
      {
        this.View2D3DSwitched(this, null);
      }
    }
    public void ModelSetStayOnTop(bool stayOnTop)
    {
      this.model.SetStayOnTop(stayOnTop);
    }
    public void ModelSetWindowMode(bool standardWindowMode)
    {
      this.model.SetWindowMode(standardWindowMode);
    }
    public void ModelSetShortcutsHelpExpanded(bool expanded)
    {
      this.model.SetShortcutsHelpExpanded(expanded);
    }
    public void ModelSetClipboardAutoMonitoring(bool on)
    {
      this.model.SetClipboardAutoMonitoring(on);
    }
    public void ModelSetHistoryRecording(bool on)
    {
      this.model.SetHistoryRecording(on);
    }
    /// <summary>
    /// Applies each stored setting in a fixed order: stay-on-top, window mode, shortcuts help,
    /// clipboard auto-monitoring, then history recording.
    /// </summary>
    public void ModelApplyConfigurationAsync()
    {
      this.model.ApplyStayOnTop();
      this.model.ApplyWindowMode();
      this.model.ApplyShortcutsHelpExpanded();
      this.model.ApplyClipboardAutoMonitoring();
      this.model.ApplyHistoryRecording();
    }
    /// <summary>
    /// The three hot key lookups return whatever the model maps the number to.
    /// </summary>
    public IClip ModelNumericHotKeyToClip(int numericHotkey)
    {
      return this.model.NumericHotKeyToClip(numericHotkey);
    }
    public ITimestampPattern ModelNumericHotKeyToTimestampPattern(int numericHotkey)
    {
      return this.model.NumericHotKeyToTimestampPattern(numericHotkey);
    }
    public IGuidPattern ModelNumericHotKeyToGuidPattern(int numericHotkey)
    {
      return this.model.NumericHotKeyToGuidPattern(numericHotkey);
    }
    public Task ModelGenerateGuidAsync()
    {
      return this.model.GenerateGuidAsync();
    }
    public Task ModelGenerateCustomGuidAsync(IGuidPattern pattern)
    {
      return this.model.GenerateCustomGuidAsync(pattern);
    }
    /// <summary>
    /// The page value chooses which collection the model checks.
    /// </summary>
    public bool ModelLimitationReached(DorsaTiaPage collectionPage)
    {
      return this.model.IsLimitationReached(collectionPage);
    }
    public string ModelGetLimitationString(DorsaTiaPage collectionPage)
    {
      return this.model.GetLimitationString(collectionPage);
    }
    #endregion Model methods

    #region Maintenance methods
    public Task ModelClearHistoryAsync()
    {
      return this.model.ClearHistoryAsync();
    }
    public Task ModelClearFavoritesAsync()
    {
      return this.model.ClearFavoritesAsync();
    }
    public Task ModelClearTimestampsAsync()
    {
      return this.model.ClearTimestampsAsync();
    }
    public Task ModelClearGuidPatternsAsync()
    {
      return this.model.ClearGuidPatternsAsync();
    }
    /// <summary>
    /// Saves before hiding the views, so the data is written even if hiding fails, and the hide
    /// starts only after the save has completed.
    /// </summary>
    public async Task ModelOnWindowClosingAsync()
    {
      await this.model.SaveAsync();
      await this.model.HideViewsAsync();
    }
    /// <summary>
    /// After the window has closed, the model is only saved; views are not hidden again.
    /// </summary>
    public Task ModelOnWindowClosedAsync()
    {
      return this.model.SaveAsync();
    }
    #endregion Maintenance methods

    #region View methods
    /// <summary>
    /// Throws DorsaTiaException for null. The list does not reject duplicates, so registering the
    /// same view twice adds it twice and subscribes the handler twice.
    /// </summary>
    public void RegisterView(IDorsaTiaView view)
    {
      if (null == view)
      {
        throw new DorsaTiaException("view param is invalid");
      }
      view.SetDorsaTiaViewAdapter(this);
      view.ViewClosed += OnViewClosed;
      this.views.Add(view);
      // A newly added view has not been shown yet, so the views as a group count as not shown.
      ViewsShown = false;
    }
    /// <summary>
    /// List.Remove takes out only the first match and does nothing if the view is absent. The event
    /// check still runs, so removing from an already empty list raises AllViewsClosed again.
    /// </summary>
    public void UnregisterView(IDorsaTiaView view)
    {
      if (null == view)
      {
        throw new DorsaTiaException("view param is invalid");
      }
      view.ViewClosed -= OnViewClosed;
      this.views.Remove(view);
      // Fires only when a handler is attached and no views remain.
      if ((this.AllViewsClosed != null) && (this.views.Count < 1))
      {
        this.AllViewsClosed(this, null);
      }
    }
    /// <summary>
    /// Handles ViewClosed for every registered view and takes the closing view out of the list.
    /// </summary>
    private void OnViewClosed(object sender, EventArgs e)
    {
      // If the sender is not an IDorsaTiaView, it becomes null here and makes UnregisterView throw.
      UnregisterView(sender as IDorsaTiaView);
    }
    #endregion View methods
  }
}
