/*
 * Screen with no data, whose only action closes it.
 */
using MvvmCross.Core.ViewModels;

namespace DorsaTia.Core.ViewModels
{
    public class RelaxLimitationsViewModel : MvxViewModel
    {
        public void Close()
        {
            Close(this);
        }
    }
}
