using System;
using talrerio.im.Listeners;
using Xamarin.Forms;

namespace talrerio.im.Controls
{
    /// <summary>
    /// Watches a view with a pan gesture and reports a mostly horizontal pan of at least
    /// MinSwipeDistance as a left or right swipe to the callback, passing the view along.
    /// </summary>
    class SwipeGesture
    {
        const double MinSwipeDistance = 40;

        readonly View _view;
        readonly ISwipeCallBack _callBack;
        double _totalX;
        double _totalY;

        public SwipeGesture(View view, ISwipeCallBack callBack)
        {
            _view = view;
            _callBack = callBack;
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            _view.GestureRecognizers.Add(panGesture);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _totalX = 0;
                    _totalY = 0;
                    break;
                case GestureStatus.Running:
                    // Android reports zero totals with Completed, so the last running totals are kept.
                    _totalX = e.TotalX;
                    _totalY = e.TotalY;
                    break;
                case GestureStatus.Completed:
                    if (Math.Abs(_totalX) >= MinSwipeDistance && Math.Abs(_totalX) > Math.Abs(_totalY))
                    {
                        if (_totalX < 0)
                            _callBack.onLeftSwipe(_view);
                        else
                            _callBack.onRightSwipe(_view);
                    }
                    break;
            }
        }
    }
}
