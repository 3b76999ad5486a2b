/*
 * Label subclass that adds only an empty parameterless constructor.
 */
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    public class ShinkableLabel:Label
    {
        public ShinkableLabel()
        {

        }
    }
}
