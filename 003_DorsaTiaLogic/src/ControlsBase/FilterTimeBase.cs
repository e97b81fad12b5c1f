/*
 * A filter button that checks each clip's age against the selected time range, and records which
 * of two images it shows.
 */
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public partial class FilterTimeBase : IconButtonBase
    {
        /// <summary>
        /// The time filter button's two images, Back and Forward.
        /// </summary>
        public enum ButtonImageValues : sbyte
        {
            Back,
            Forward
        }

        #region FIELDS

        #endregion FIELDS
    
        #region Properties

        /// <summary>
        /// Defaults to All, which Clip.CorrespondsToTimeFilter accepts without parsing the creation
        /// time, so a new filter lets every clip through.
        /// </summary>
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
