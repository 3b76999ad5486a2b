/*
 * Content view whose layout, defined in markup, is built by InitializeComponent when constructed.
 */
namespace QuasaLio.BusinessLayer.Controls
{
    using Xamarin.Forms;

    public partial class UDFValueField : ContentView
    {
        public UDFValueField()
        {
            InitializeComponent();
        }
    }
}
