using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public class FilterTimeBase : IconButtonBase
    {
        /// <summary>
        /// Hides the inherited ButtonImageValues with its own Back and Forward set.
        /// </summary>
        public new enum ButtonImageValues : sbyte
        {
            Back,
            Forward
        }

        /// <summary>
        /// Older values keep clips whose age is strictly above the span, NotOlder values keep those
        /// strictly below; All skips the age check.
        /// </summary>
        public enum TimeFilterValues : sbyte
        {
            All,
            OlderThanYear,
            OlderThanMonth,
            OlderThanWeek,
            OlderThanDay,
            OlderThan4Hours,
            OlderThanHour,
            OlderThan15Minutes,
            NotOlderThanYear,
            NotOlderThanMonth,
            NotOlderThanWeek,
            NotOlderThanDay,
            NotOlderThan4Hours,
            NotOlderThanHour,
            NotOlderThan15Minutes
        }

        #region FIELDS

        #endregion FIELDS
    
        #region Properties

        public virtual TimeFilterValues FilterValue { get; set; } = TimeFilterValues.All;

        public ButtonImageValues ButtonImage { get; set; } = ButtonImageValues.Back;

        #endregion Properties
        
        #region Methods

        public override bool ClipCorrespondsToFilterCriteria(Clip clip)
        {
            return clip.CorrespondsToTimeFilter(FilterValue);
        }

        #endregion Methods
    
    }
}
