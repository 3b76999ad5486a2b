/*
 * A StackLayout that reacts to swipe callbacks from SwipeGesture and to taps. A left swipe shows
 * the "deletelayout" child of a cell bound to a FailedTransactionListItem, and a right swipe hides
 * it again. Taps are passed on to the ClickedItem handlers added through SetOnItemClickListener.
 */
using talrerio.im.Listeners;
using talrerio.im.Utility;
using QuasaLio;
using QuasaLio.BusinessLayer.Entity;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    class SwipeLayout : StackLayout, ISwipeCallBack
    {
        public event System.EventHandler ClickedItem;

        public SwipeLayout()
        {
            // The layout is passed as both the view and the ISwipeCallBack that receives
            // onLeftSwipe and onRightSwipe.
            SwipeGesture swipeGesture = new SwipeGesture(this, this);
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => {
                this.SendCustomClicked(s, e);
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public void onLeftSwipe(View view)
        {
            App.LoggingService.Debug("onLeftSwipe : ");
            // Acts only when the swiped view is the direct View of a ViewCell. Any other parent
            // leaves everything unchanged.
            ViewCell viewCell = view.Parent as ViewCell;
            if (viewCell != null)
            {
                var cellview = viewCell.BindingContext;
                if (cellview is FailedTransactionListItem)
                {
                    // FindByName searches the view's name scope. If no element named
                    // "deletelayout" is found, the swipe does nothing.
                    StackLayout deletelayout = view.FindByName<StackLayout>("deletelayout");
                    if (deletelayout != null)
                    {
                        if (deletelayout.IsVisible != true)
                        {
                            deletelayout.IsVisible = true;
                        }
                    }
                }
            }
        }

        public void onRightSwipe(View view)
        {
            App.LoggingService.Debug("onRightSwipe : ");
            ViewCell viewCell = view.Parent as ViewCell;
            if (viewCell != null)
            {
                var cellview = viewCell.BindingContext;
                if (cellview is FailedTransactionListItem)
                {
                    if (view.FindByName<StackLayout>("deletelayout") is StackLayout deletelayout)
                    {
                        if (deletelayout.IsVisible == true)
                        {
                            deletelayout.IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the sender and event args through unchanged. It is a no-op when no handler is
        /// attached.
        /// </summary>
        public void SendCustomClicked(object sender, System.EventArgs e)
        {
            if (ClickedItem != null)
            {
                ClickedItem(sender, e);
            }
        }

        /// <summary>
        /// Adds to the handler list rather than replacing it, so registering the same handler twice
        /// makes it run twice per tap.
        /// </summary>
        public void SetOnItemClickListener(System.EventHandler ClickedItem)
        {
            this.ClickedItem += ClickedItem;
        }
    }
}
