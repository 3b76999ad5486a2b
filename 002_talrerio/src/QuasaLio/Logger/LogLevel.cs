/*
 * Log severity from Debug 0 to Fatal 4, plus logging destination and build mode enums.
 */
using System.Runtime.CompilerServices;

namespace QuasaLio.Logger
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
    public enum LogggingMode
    {
        file,
        server,
        console
    }

    public enum BuildMode
    {
        Release,
        Debug
    }
}
