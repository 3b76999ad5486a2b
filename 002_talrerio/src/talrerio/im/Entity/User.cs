/*
 * Holds one user as the service returns it: names, token, IDs, privileges, notification settings,
 * locations and companies. As a Xamarin.Forms BindableObject it can back views. FirstLastName
 * builds the shown name, and Users wraps a list of users for Body.Users.
 */
using System;
using talrerio.im.Db_Entity;
using Xamarin.Forms;

namespace talrerio.im.Entity
{
    /// <summary>
    /// User class contains User Details
    /// </summary>
    public class User : BindableObject
    {
        private bool _isCurrentUser;
        public string _UserName { get; set; }
        public string _Userfullname { get; set; }
        public string _Token { get; set; }
        public string _MobileAppSyncPeriod { get; set; }
        public Guid _CompanyId { get; set; }
        public Guid _UserId { get; set; }
        public Privs Privs { get; set; }
        public UserNotifications UserNotifications { get; set; }
        public Locations Locations { get; set; }
        public CompaniesLite Companies { get; set; }
        public string _FN { get; set; }
        public string _LN { get; set; }
        public Security Security { get; set; }
        public object SecRoles { get; set; }
        public Prefs Prefs { get; set; }
        public string _Email { get; set; }
        public string _Firstname { get; set; }
        public string _Lastname { get; set; }
        public bool IsCurrentUser
        {
            get { return _isCurrentUser; }
            set
            {
                _isCurrentUser = value;
            }
        }

        /// <summary>
        /// _Userfullname wins whenever it is not null, even if it is empty. Otherwise _FN and _LN
        /// are joined by a space. With _Userfullname null, _FN "X", _LN null and IsCurrentUser
        /// true, the result is "X  (You)", because a null argument formats as empty.
        /// </summary>
        public string FirstLastName
        {
            get
            {
                if (_Userfullname != null)
                {
                    if(!_isCurrentUser)
                    {
                        return String.Format("{0}", _Userfullname);
                    }
                    else
                    {
                        return String.Format("{0} (You)", _Userfullname);
                    }
                }
                else
                {
                    if(!_isCurrentUser)
                    {
                        return String.Format("{0} {1}" ,_FN, _LN);
                    }
                    else
                    {
                        return String.Format("{0} {1} (You)", _FN, _LN);
                    }
                }
            }
            // The setter discards its value, so the name always follows the fields above.
            set
            {
            }
        }
        // Automation
        private int automationIndex;
        public int AutomationIndex
        {
            get { return automationIndex; }
            // Only AutomationIndex raises OnPropertyChanged. Changing IsCurrentUser sends no
            // notice, although FirstLastName depends on it.
            set { automationIndex = value; OnPropertyChanged(nameof(AutomationIndex)); }
        }
    }
}
