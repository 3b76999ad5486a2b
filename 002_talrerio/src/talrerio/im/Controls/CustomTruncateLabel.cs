/*
 * Extends the standard label with four bindable values (a line limit, a line count and two boolean
 * flags) that outside code sets and reads; this class only stores them and raises change
 * notifications, and does no layout work with them itself. Each setter writes through SetValue and
 * then calls OnPropertyChanged with the CLR property name. An owning expandable view stores itself
 * in a public field.
 */
using Xamarin.Forms;
namespace talrerio.im.Controls
{
    /// <summary>
    /// Custom trunacte label.
    /// </summary>
    public class CustomTruncateLabel : Label,System.ComponentModel.INotifyPropertyChanged
    {   /// <summary>
        /// The lines property.
        /// </summary>
        public static readonly BindableProperty LinesProperty =
                BindableProperty.Create("LinesProperty", typeof(int), typeof(CustomTruncateLabel), 0,
                                        BindingMode.TwoWay);
        public static readonly BindableProperty LineCountProperty =
               BindableProperty.Create("LineCountProperty", typeof(int), typeof(CustomTruncateLabel), 0,
                                       BindingMode.TwoWay);
        public static readonly BindableProperty CheckLineCountProperty =
               BindableProperty.Create("CheckLineCount", typeof(bool), typeof(CustomTruncateLabel), false,
                                       BindingMode.TwoWay);
        public static readonly BindableProperty OrientationChangedProperty =
                   BindableProperty.Create("OrientationChanged", typeof(bool), typeof(CustomTruncateLabel), false,
                                           BindingMode.TwoWay);
        /// <summary>
        /// Back-reference set by the ShortDescExpandableLabel constructor to the view that hosts
        /// this label; it stays null for a label created any other way.
        /// </summary>
        public ShortDescExpandableLabel expandableLabelRef;
        /// <summary>
        /// Gets or sets the number of lines.
        /// </summary>
        /// <value>The number of lines.</value>
        public int NumberOfLines
        {
            get { return (int)GetValue(LinesProperty); }
            set
            {
                SetValue(LinesProperty, value);
                // SetValue announces the registered name "LinesProperty", so this explicit call is
                // what publishes the "NumberOfLines" name; the expandable view uses 0 here for its
                // expanded state and 2 for collapsed.
                OnPropertyChanged("NumberOfLines");
            }
        }
        public int LineCount
        {
            get { return (int)GetValue(LineCountProperty); }
            set
            {
                SetValue(LineCountProperty, value);
                // As with NumberOfLines, the registered name "LineCountProperty" differs from the
                // CLR name, so observers of "LineCount" depend on this call.
                OnPropertyChanged("LineCount");
            }
        }
        public bool CheckLineCount
        {
            get { return (bool)GetValue(CheckLineCountProperty); }
            set
            {
                SetValue(CheckLineCountProperty, value);
                OnPropertyChanged("CheckLineCount");
            }
        }
        public bool OrientationChanged
        {
            get { return (bool)GetValue(OrientationChangedProperty); }
            set
            {
                SetValue(OrientationChangedProperty, value);
                OnPropertyChanged("OrientationChanged");
            }
        }
        public void invalidate()
        {
            // InvalidateMeasure is protected on VisualElement, so this public wrapper lets outside
            // code request a new measure pass.
            InvalidateMeasure();
        }
        public void checkLineCount()
        {
            // On a false-to-true change "CheckLineCount" is announced twice, once by SetValue and
            // once by the explicit call; when it is already true only the explicit notification
            // fires.
            CheckLineCount = true;
        }
    }
}
