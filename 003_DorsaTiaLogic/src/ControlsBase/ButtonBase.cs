/*
 * Base for bindable buttons: a subclass calls OnPropertyChanged from a setter, the caller's member
 * name fills propertyName, and PropertyChanged is raised for that property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorsaTia.Logic.ControlsBase
{
    public abstract class ButtonBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
