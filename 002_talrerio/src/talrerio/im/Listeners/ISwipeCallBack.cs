/*
 * Internal callback for left and right swipes on a Xamarin.Forms View.
 */
using Xamarin.Forms;

namespace talrerio.im.Listeners
{
    interface ISwipeCallBack
    {
        void onLeftSwipe(View view);
        void onRightSwipe(View view);
    }
}
