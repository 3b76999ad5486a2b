/*
 * Row model for a selectable pop-up list. It swaps its check image to follow the selection and
 * notifies bindings through INotifyPropertyChanged whenever ImageSource changes.
 */
using System.ComponentModel;

namespace talrerio.im.Entity
{
    public class PopUpContentModel : INotifyPropertyChanged
    {
        #region Public Properties
        public string DisplayVal { get; set; }
        public string LocationMnemonic { get; set; }
        public string UnSelectedLocationMnemonic { get; set; }
        private bool selected ;
        /// <summary>
        /// Every set, even to the same value, reassigns ImageSource and so raises PropertyChanged;
        /// isSelected itself sends no notification of its own.
        /// </summary>
        public bool isSelected { get { return selected; } set {
                            
                selected = value;
                if (selected)
                {
                    ImageSource = "Check_fill.png";
                }
                else
                    ImageSource = "Check.png";  } }
        private string imageSource;

        public string ImageSource
        {
            get { return imageSource; }
            set { imageSource = value;
                // Called with no argument and with no caller-name attribute on the parameter, so
                // the event carries a null property name, which bindings read as every property
                // changed.
                OnPropertyChanged();
            }
        }

        #region Automation Method

        public int AutomationIndex { get; set; }
                
        #endregion
        #endregion

        #region Constructor
        public PopUpContentModel()
        {
            // Starts with the unchecked image, matching the default false of selected.
            ImageSource = "Check.png";
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        } 
        #endregion

    }
}
