/*
 * Declares an application exception base that derives from Exception, plus four subtypes of it.
 * None of them adds state or behaviour; each only forwards the parameterless, message, and
 * message-plus-inner-exception constructors to its base. Catching MPException therefore handles
 * all five types at once, while catching a subtype singles out one kind of failure. The
 * inner-exception constructor keeps the underlying cause attached.
 */
using System;

namespace QuasaLio.Logger
{
    /// <summary>
    /// Common base for the four subtypes below.
    /// </summary>
    public class MPException : Exception
    {
        public MPException() { }
        public MPException(string message) : base(message) { }
        public MPException(string message, Exception innerException)
            : base(message, innerException) { }
    }

    public class MPExceptionRequestTimeOut : MPException
    {
        public MPExceptionRequestTimeOut() { }
        public MPExceptionRequestTimeOut(string message) : base(message) { }
        public MPExceptionRequestTimeOut(string message, Exception innerException)
            : base(message, innerException) { }
    }

    public class MPExceptionNetworkFailure : MPException
    {
        public MPExceptionNetworkFailure() { }
        public MPExceptionNetworkFailure(string message) : base(message) { }
        public MPExceptionNetworkFailure(string message, Exception innerException)
            : base(message, innerException) { }
    }

    public class MPExceptionTaskCancel : MPException
    {
        public MPExceptionTaskCancel() { }
        public MPExceptionTaskCancel(string message) : base(message) { }
        public MPExceptionTaskCancel(string message, Exception innerException)
            : base(message, innerException) { }
    }

    public class MPExceptionJsonParsing : MPException
    {
        public MPExceptionJsonParsing() { }
        public MPExceptionJsonParsing(string message) : base(message) { }
        public MPExceptionJsonParsing(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
