/*
 * Declares the layer that the model calls to drive every open window. It keeps the list of views
 * and reports shown and active state as single flags for the whole list. Most display calls take
 * no arguments, unlike the matching view methods that receive collections and counts, so the
 * adapter supplies those values itself. Confirmation methods return one bool, which the model uses
 * to decide whether a deletion proceeds.
 */
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Guids;
using DorsaTia.Logic.Timestamps;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorsaTia.Logic.MVC
	{
	/// <summary>
	/// Sits between one model and the list of views. Each Views member mirrors a method on
	/// IDorsaTiaView, so the two interfaces have to change together.
	/// </summary>
	public interface IDorsaTiaModelAdapter
		{
		IList<IDorsaTiaView> Views { get; }
		/// <summary>
		/// These are single flags for all entries in Views, not per-window values.
		/// </summary>
		bool ViewsShown { get; }
		bool ViewsActive { get; }

		Task ViewsShowAsync(DorsaTiaPage page);
		void ViewsHide();
		Task ViewsToggleAsync();
		void ViewsMinimize();
		void ViewsToggleMinimize();
		Task ViewsToggleDeactivateAsync(DorsaTiaPage page);
		void ViewsBringToFront(DorsaTiaPage page);

		void ViewsDisplayClipboardAutoMonitoringState(bool active);
		void ViewsDisplayHistoryRecordingState(bool active);

		Task ViewsDisplayCurrentPageAsync();
		Task ViewsDisplayCurrentClipAsync();

		Task ViewsDisplayHistoryAsync();
		Task ViewsDisplayFavoritesAsync();
		Task ViewsDisplayTimestampPatternsAsync();
		Task ViewsDisplayGuidPatternsAsync();
		/// <summary>
		/// ViewsDisplayTimeSavedAsync has two forms. This one takes no text, while the form taking
		/// a string passes that text on.
		/// </summary>
		Task ViewsDisplayTimeSavedAsync();

		void ViewsScrollListToTop();
		void ViewsSwitchToPage(DorsaTiaPage page);

		void ViewsMakeClipVisible(IClip clip, DorsaTiaPage page);

		Task ViewsDisplayTextFilterAsync();
		Task ViewsDisplayFavoritesFilterAsync();
		Task ViewsDisplayClipTypeFilterAsync();
		Task ViewsDisplayTimeFilterAsync();

		/// <summary>
		/// Unlike its neighbours, this one receives the state to show as an argument rather than
		/// producing it.
		/// </summary>
		Task ViewsSignalAnyFilterIsActive(bool active);

		void ViewsApplyStayOnTop(bool stayOnTop);
		void ViewsApplyWindowMode(bool standardWindowMode);
		void ViewsApplyShortcutsHelpExpanded(bool expanded);

		Task ViewsDisplayTimeSavedAsync(string timeSaved);
		void ViewsDisplayRandomUsage(string timeSavedPreview, string messageShort, string messageLong);
		void ViewsNotifyMessage(string messageShort, string messageLong);
		Task ViewsShowEditClipFormAsync(IClip clip);

		/// <summary>
		/// These run synchronously and return a bool, so the caller gets the user's answer directly
		/// from the call.
		/// </summary>
		bool ViewsUserConfirmedDeletionOfHistoryClips(ICollection<IClip> clips, bool filtered);
		bool ViewsUserConfirmedDeletionOfFavorites(ICollection<IClip> favorites);
		bool ViewsUserConfirmedDeletionOfTimestampPatterns(ICollection<ITimestampPattern> timestampPatterns);
		bool ViewsUserConfirmedDeletionOfGuidPatterns(ICollection<IGuidPattern> guidPatterns);
		Task ViewsDisplayLimitationAsync(string message);
		void ViewsPressShortcut(DorsaTiaShortcut shortcut);
		void ViewsDownShortcut(DorsaTiaShortcut shortcut);
		void ViewsReleaseShortcut(DorsaTiaShortcut shortcut);
		void ViewsDisplayActiveApp(string appName);
		}
	}
