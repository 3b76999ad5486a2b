/*
 * Holds one shared, bindable flag that says whether a sync is running. Setting Run raises
 * PropertyChanged with the name "Run", so Xamarin.Forms bindings can react.
 */
using System.ComponentModel;
using System.Net.Http;

using Xamarin.Forms;

namespace talrerio.im
{
    public class SyncProgressBar : INotifyPropertyChanged
    {
        private bool _run;
        /// <summary>
        /// All bindings use this single shared instance, so every page sees the same flag.
        /// </summary>
        public static SyncProgressBar Instance = new SyncProgressBar();

        public bool Run
        {
            get { return _run; }
            set
            {
                _run = value;
                OnPropertyChanged("Run");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
