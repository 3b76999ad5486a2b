namespace talrerio.im.DM
{
    /// <summary>
    /// Codes put into the responses and errors that DataManager builds itself. The numbers follow
    /// the ranges of QuasaLio.Logger.MPErrorCodes: 1000 for network failures, 1100 for the
    /// database. ErrorCode is sent by name.
    /// </summary>
    public enum ErrorCode
    {
        CONNECTIVITY_ERROR,
        NO_INTERNET,
    }

    public enum NetworkErrorCode
    {
        NoInternet = 1000,
    }

    public enum DatabaseErrorCode
    {
        InsertError = 1100,
    }

    public enum NasError
    {
        NAS_CLIENT_FAIL = 1000,
        NAS_DB_CLIENT_FAIL_BASE = 1100,
    }
}
