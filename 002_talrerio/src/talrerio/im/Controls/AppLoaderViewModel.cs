/*
 * Holds the state of a loading overlay (whether it shows, its label text, a progress value and
 * whether a percentage is shown) in one instance shared through the static Instance field. Each
 * property setter stores the value and then raises PropertyChanged with that property's name, so
 * bound views refresh on every assignment, even when the value is unchanged.
 */
using System;
using System.ComponentModel;

namespace talrerio.im.Controls
{
    public class AppLoaderViewModel : INotifyPropertyChanged
    {
        #region 変数
        bool _progressPercentVisibility;
        string _loadingLabelText;
        bool _loaderVisibility;
        int _progress;
        public static AppLoaderViewModel Instance = new AppLoaderViewModel();
        #endregion

        #region プロパティ
        public bool ProgressPercentVisibility { get { return _progressPercentVisibility; } set { _progressPercentVisibility = value; OnPropertyChanged("ProgressPercentVisibility"); } }

        public string LoadingLabelText { get { return _loadingLabelText; } set { _loadingLabelText = value; OnPropertyChanged("LoadingLabelText"); } }

        public bool LoaderVisibility { get { return _loaderVisibility; } set { _loaderVisibility = value; OnPropertyChanged("LoaderVisibility"); } }
        public int Progress { get { return _progress; } set { _progress = value; OnPropertyChanged("Progress"); } }

        #endregion

        /// <summary>
        /// Private, so the only instances are those created inside this class, such as the Instance
        /// initializer.
        /// </summary>
        private AppLoaderViewModel()
        {
            // Goes through the property setter, so PropertyChanged fires here too, but no handler
            // can be attached yet.
            ProgressPercentVisibility = false;
        }
        #region 実装

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
