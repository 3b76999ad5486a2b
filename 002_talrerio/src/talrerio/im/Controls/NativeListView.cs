/*
 * A ListView that exposes bindable Items of DataSource rows and an IsCheckbox flag, using
 * RecycleElement caching so cells are reused and rebound while scrolling. Its two selection events
 * fire only when other code calls NotifyItemSelected or checkboxButtonItemSelected. The
 * ItemSelected declared here hides ListView's own event, so handlers attached through a
 * NativeListView reference run only on NotifyItemSelected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    public class NativeListView : ListView, INotifyPropertyChanged
    {
        /// <summary>
        /// The default list is created once for the property, so every instance that never sets
        /// Items shares that same empty list.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
        propertyName: "Items",
        returnType: typeof(IEnumerable<DataSource>),
        declaringType: typeof(NativeListView),
        defaultValue: new List<DataSource>()
    );
        public IEnumerable<DataSource> Items
        {
            set
            {
                SetValue(ItemsProperty, value);
                // Raises PropertyChanged after SetValue so bindings that watch this name directly
                // also see the new value.
                OnPropertyChanged("Items");
            }
            get { return (IEnumerable<DataSource>)GetValue(ItemsProperty); }
        }

        public static readonly BindableProperty IsCheckboxProperty = BindableProperty.Create(
        propertyName: "IsCheckbox",
        returnType: typeof(bool),
        declaringType: typeof(NativeListView),
        defaultValue: false);
        public bool IsCheckbox
        {
            set { SetValue(IsCheckboxProperty, value); OnPropertyChanged("IsCheckbox"); }
            get { return (bool)GetValue(IsCheckboxProperty); }
        }

        public NativeListView()
            : base(ListViewCachingStrategy.RecycleElement)
        {

        }

        public event System.EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        /// <summary>
        /// Wraps the given item in SelectedItemChangedEventArgs with this list as the sender.
        /// Nothing happens when there are no subscribers.
        /// </summary>
        public void NotifyItemSelected(object item)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, new SelectedItemChangedEventArgs(item));
            }
        }

        public event System.EventHandler<SelectedItemChangedEventArgs> checkBoxItemSelected;

        public void checkboxButtonItemSelected(object item)
        {
            if (checkBoxItemSelected != null)
            {
                checkBoxItemSelected(this, new SelectedItemChangedEventArgs(item));
            }
        }

    }
}
