/*
 * Error codes stored as uint with explicit values, 1000 and 1100 then a 1200 range, so reordering
 * members leaves every number unchanged.
 */
namespace QuasaLio.Logger
{    
    public enum MPErrorCodes : uint
    {
        RequestTimeOut = 1000,
        DataBaseError = 1100,
        NoItemError = 1200,
        CatalogError = 1201,
        ItemAliasError = 1202,
        ItemInfoError = 1203,
        RestockReqError = 1204,
        TranReqError = 1205,
        InventoryError = 1206,
        LocationError = 1207,
        ReferencesError = 1208,
        UDFError = 1209,
        EmptyDatabase = 1211,
        InvalidUserNameOrPassword = 1212,
        DataBaseIssueForFirstTimeUser = 1213,
        OfflineModeCompanyChange = 1214,
    }
}
