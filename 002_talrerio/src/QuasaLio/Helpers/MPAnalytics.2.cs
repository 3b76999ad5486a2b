/*
 * Enums selecting analytics logging mode, output destination, extra-information level and build
 * type.
 */
namespace QuasaLio.Helpers
{
    public enum MPAnalyticsLoggingMode
    {
        Debug,
        None
    }

    public enum MPAnalyticsMode
    {
        File,
        Google,
        Server,
        Costum
    }

    public enum MPAnalyticsInformation
    {
        Extra,
        None,
    }

    public enum MPAnalyticsBuildMode
    {
        Release,
        Debug
    }
}
