/*
 * Check box used as an ISwitcher. Switch sets On to the given value, or flips it when passed null,
 * then copies On into IsChecked. For example, Switch() on false gives true, and Switch(false)
 * always gives false. On is stored apart from IsChecked, so setting On directly leaves the check
 * box unchanged. ISwitcher.Tag returns the control's own Tag.
 */
using System;
using DorsaTia.Logic.Base;
using DorsaTia.UI.Common.CustomControls;

namespace DorsaTia.UI.Wpf2D
{
    public class FilterSwitcher2D : FilterTypeCheckBox, ISwitcher
    {
        private Boolean _on;

        public FilterSwitcher2D()
        {
            On = false;
        }

        public FilterSwitcher2D(Boolean on = false)
        {
            On = on;
        }


        #region Properties & Fields - Public

        public Boolean On
        {
            get { return _on; }
            set { _on = value; }
        }

        #endregion

        #region ISwitcher

        public void Switch(Boolean? on = null)
        {
            On = on?? !On;
            IsChecked = On;
        }

        #endregion

        #region Implemented ISwitcher

        object ISwitcher.Tag
        {
            get { return Tag; }
        }

        #endregion
    }
}
