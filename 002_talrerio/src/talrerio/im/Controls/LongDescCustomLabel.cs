/*
 * A HyperLinkControl that holds bindable line settings (NumberOfLines, LineCount, CheckLineCount,
 * OrientationChanged) plus a reference to the expandable container that owns it. Each setter
 * stores through its BindableProperty and then raises PropertyChanged under the CLR property name.
 * Because of that, observers keyed on names like "NumberOfLines" are notified even though the
 * property is registered under another name. LongDescHyperlinkExpandableLabel drives
 * NumberOfLines, switching between 2 (collapsed) and 0 (expanded).
 */
using HyperLink.FormsPlugin.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    public class LongDescCustomLabel : HyperLinkControl
    {
        /// <summary>
        /// Set by the LongDescHyperlinkExpandableLabel constructor to that container, so this label
        /// can reach its owner.
        /// </summary>
        public LongDescHyperlinkExpandableLabel longDescExpandableLabelRef;
        /// <summary>
        /// Registered as "LinesProperty", so SetValue alone announces that name; the NumberOfLines
        /// setter adds the "NumberOfLines" notification.
        /// </summary>
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(

          propertyName: "LinesProperty",

          returnType: typeof(int),

          declaringType: typeof(LongDescCustomLabel),

          defaultValue: default(int), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty LineCountProperty = BindableProperty.Create(

           propertyName: "LineCountProperty",

           returnType: typeof(int),

           declaringType: typeof(LongDescCustomLabel),

           defaultValue: default(int), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty CheckLineCountProperty = BindableProperty.Create(

           propertyName: "CheckLineCount",

           returnType: typeof(bool),

           declaringType: typeof(LongDescCustomLabel),

           defaultValue: default(bool), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty OrientationChangedProperty = BindableProperty.Create(

           propertyName: "OrientationChanged",

           returnType: typeof(bool),

           declaringType: typeof(LongDescCustomLabel),

           defaultValue: default(bool), defaultBindingMode: BindingMode.TwoWay);

        public bool CheckLineCount
        {
            get
            {
                return (bool)GetValue(CheckLineCountProperty);
            }
            set
            {
                SetValue(CheckLineCountProperty, value);
                // Fires even when the value is unchanged; SetValue only notifies on an actual
                // change.
                OnPropertyChanged("CheckLineCount");
            }
        }


        /// <summary>
        /// The container treats 0 as expanded and 2 as collapsed.
        /// </summary>
        public int NumberOfLines
        {
            get
            {
                return (int)GetValue(LinesProperty); 
            }
            set
            {
                SetValue(LinesProperty, value);

                OnPropertyChanged("NumberOfLines");
            }
        }

        public int LineCount
        {
            get
            {
                return (int)GetValue(LineCountProperty);
            }
            set
            {
                SetValue(LineCountProperty, value);

                OnPropertyChanged("LineCount");
            }
        }

        public bool OrientationChanged
        {
            get
            {
                return (bool)GetValue(OrientationChangedProperty);
            }
            set
            {
                SetValue(OrientationChangedProperty, value);

                OnPropertyChanged("OrientationChanged");
            }
        }
        public LongDescCustomLabel()
        {
            // Starts collapsed, matching the 2 the container restores when toggling back.
            NumberOfLines = 2; //By Default NumberOfLines id 2
        }

        /// <summary>
        /// Asks the layout system to re-measure this label, such as after its line limit changes.
        /// </summary>
        public void invalidate()
        {
            this.InvalidateMeasure();
        }

        public void checkLineCount()
        {
            // Goes through the CLR setter, so a change notification for CheckLineCount fires even
            // if the flag is already true.
            this.CheckLineCount = true;
        }
    }
}
