namespace QuasaLio.BusinessLayer.Entity
{
    public enum UserLoginState : uint
    {
        /// <summary>
        /// Values compare by number, so notFirstTime and offlineCompanyChange, both 1001, are
        /// indistinguishable at runtime.
        /// </summary>
        firstTime = 1000,
        notFirstTime = 1001,
        offlineCompanyChange = 1001
    }
}
