/*
 * Base for filter buttons. ApplyFilter narrows a clip sequence with the subclass's per-clip test,
 * and Enabled raises a change notification only when its value actually changes.
 */
using System.Collections.Generic;
using System.Linq;
using DorsaTia.Logic.Base;

namespace DorsaTia.Logic.ControlsBase
{
    public abstract class FilterBase : ButtonBase
    {
        #region Properties

        protected FilterBase() {}

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value) return;
                enabled = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties
        
        #region Methods

        public virtual IEnumerable<Clip> ApplyFilter(IEnumerable<Clip> clips)
        {
            // Where is deferred, so the predicate runs each time the result is enumerated and uses
            // the filter's state at that moment.
            return clips.Where(ClipCorrespondsToFilterCriteria);
        }

        public abstract bool ClipCorrespondsToFilterCriteria(Clip clip);
    
        #endregion Methods
    }
}
