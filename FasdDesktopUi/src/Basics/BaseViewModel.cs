/*
 * Base of the page view models: raises PropertyChanged for the property named, by default the
 * calling one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FasdDesktopUi.Basics
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
