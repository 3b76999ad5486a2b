/*
 * Bindable state for one sync entry in a Xamarin.Forms view: busy, success and failure flags, a
 * lower and upper count, a failure index and the last sync time. Setters of the backed properties
 * store the value, then raise PropertyChanged with the property name. StreamCounter and
 * LastSyncDate are computed strings with no backing field, so the LowerBound and SyncDate setters
 * also raise change notices under those names.
 */
using Plugin.SimpleAudioPlayer;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace QuasaLio.BusinessLayer.ViewModels
{
    public class SyncTemplateModel : BindableObject
    {
        private bool _isBusy;
        private bool _isSuccessfull;
        private bool _isFailed;
        private int _lowerBound;
        private int failedAtIndex;
        private int _upperBound;
        private DateTime syncDate;
        private bool visibleLastDate;

        /// <summary>
        /// Plain auto-property: setting it raises no PropertyChanged.
        /// </summary>
        public string BusinessEntity { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool IsSuccessFull
        {
            get { return _isSuccessfull; }
            set
            {
                _isSuccessfull = value;
                OnPropertyChanged("IsSuccessFull");
            }
        }

        public bool IsFailed
        {
            get { return _isFailed; }
            set
            {
                _isFailed = value;
                OnPropertyChanged("IsFailed");
            }
        }

        public int LowerBound
        {
            get { return _lowerBound; }
            set
            {
                _lowerBound = value;
                OnPropertyChanged("LowerBound");
                // StreamCounter is built from LowerBound, so bindings to it are told to refresh
                // here as well.
                OnPropertyChanged("StreamCounter");
            }
        }

        public int FailedAtIndex
        {
            get { return failedAtIndex; }
            set
            {
                failedAtIndex = value;
                OnPropertyChanged("FailedAtIndex");
            }
        }

        public int UpperBound
        {
            get { return _upperBound; }
            set
            {
                _upperBound = value;
                OnPropertyChanged("UpperBound");
            }
        }
        public DateTime SyncDate
        {
            get
            {
                return syncDate;
            }
            set
            {
                syncDate = value;
                OnPropertyChanged("SyncDate");
                // LastSyncDate is formatted from SyncDate, so it is refreshed along with it.
                OnPropertyChanged("LastSyncDate");
            }
        }
        public bool VisibleLastDate
        {
            get
            {
                return visibleLastDate;
            }
            set
            {
                visibleLastDate = value;
                OnPropertyChanged("VisibleLastDate");
            }
        }
        /// <summary>
        /// E.g. LowerBound 3 and UpperBound 10 give "3 out of 10".
        /// </summary>
        public string StreamCounter { get { return LowerBound + " out of " + UpperBound; } }
        /// <summary>
        /// ToLocalTime treats an Unspecified-kind value as UTC and leaves a Local-kind value
        /// unchanged. The format is month/day/year and then a 12-hour time with an AM/PM
        /// designator, using the current culture's separator and designators.
        /// </summary>
        public string LastSyncDate { get { return "Last Sync " + SyncDate.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt"); } }
    }

}
