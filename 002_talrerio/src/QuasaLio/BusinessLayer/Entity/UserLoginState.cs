/*
 * Login state codes, stored as uint values starting at 1000.
 */
namespace QuasaLio.BusinessLayer.Entity
{
    public enum UserLoginState : uint
    {
        firstTime = 1000,
        notFirstTime = 1001,
        offlineCompanyChange = 1005
    }
}
