using System;
using System.Net;

namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// An error with the HTTP status a host should answer with.
    /// </summary>
    public class ExceptionEx : Exception
    {
        public HttpStatusCode StatusCode { get; }

        public string Details { get; }

        /// <summary>
        /// With no status given, the error maps to 400 BadRequest. Details is an empty string, not
        /// null.
        /// </summary>
        public ExceptionEx(string message)
            : this(HttpStatusCode.BadRequest, message, "")
        {
        }

        public ExceptionEx(HttpStatusCode statusCode, string message)
            : this(statusCode, message, "")
        {
        }

        public ExceptionEx(HttpStatusCode statusCode, string message, string details)
            : base(message)
        {
            StatusCode = statusCode;
            Details = details;
        }
    }
}
