/*
 * A filter button that tests clips against a typed search text through
 * Clip.CorrespondsToTextFilter.
 */
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public abstract class FilterText : IconImageButtonBase
    {
        #region FIELDS

        #endregion FIELDS
    
        #region Properties

        public abstract string FilterValue { get; set; }

        #endregion Properties
        
        #region Methods

        public override bool ClipCorrespondsToFilterCriteria(Clip clip)
        {
            // Text shorter than three characters is replaced by an empty string, which matches
            // every clip; for example, "ab" filters nothing while "abc" does.
            return clip.CorrespondsToTextFilter(FilterValue.Length < 3 ? string.Empty : FilterValue);
        }
    
        #endregion Methods
    
    }
}
