/*
 * A ViewCell subclass that adds no members; its constructor sets nothing.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
	public class FailedTransactionCell : ViewCell
    {
        public FailedTransactionCell()
        {
            
        }
    }
}
