/*
 * Logging contract with four levels; each method's line number and member name are supplied at the
 * call site by the CallerLineNumber and CallerMemberName attributes, so callers pass only the
 * message.
 */
using System.Runtime.CompilerServices;

namespace QuasaLio.Logger
{
    public interface ILogger
    {
        /// <summary>
        /// Only Info accepts an envelope dictionary, which defaults to null.
        /// </summary>
        void Info(string message, System.Collections.Generic.Dictionary<string, string> EnvelopDict = null,
        [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null);

        void Error(string message, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null);

        void Debug(string message, [CallerLineNumber] int lineNumber = 0,
            [CallerMemberName] string caller = null);

        void Warn(string message, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null);
    }
}
