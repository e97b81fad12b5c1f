/*
 * A filter button that keeps clips of one ClipType; All and None let every clip through.
 */
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public abstract class FilterTypes : IconButtonBase
    {
        #region Properties

        public abstract ClipType Type { get; set; }

        #endregion Properties
        
        #region Methods

        public override bool ClipCorrespondsToFilterCriteria(Clip clip)
        {
            return clip.CorrespondsToTypeFilter(Type);
        }
    
        #endregion Methods
    }
}
