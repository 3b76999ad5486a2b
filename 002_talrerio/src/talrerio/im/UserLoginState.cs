/*
 * Login states as uint codes; values are explicit and not in declaration order, so
 * offlineCompanyChange is 1005.
 */
using talrerio;
using talrerio.im;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace talrerio.im
{
    public enum UserLoginState:uint
    {
        firstTime=1000,
        notFirstTime=1001,
        offlineCompanyChange=1005,        
        loggedOut=1002,
        shiftStart=1003,
        signout=1004,
    }
}
