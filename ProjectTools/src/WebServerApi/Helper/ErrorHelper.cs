/*
 * Maps exceptions to HTTP status codes and back, and classifies status codes as server-side. The
 * two mappings mostly mirror each other, so an error turned into a code on one side can be rebuilt
 * with a message on the other.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Web.Http;

namespace WebServerApi.Helper
{
    public class ErrorHelper
     {
        /// <summary>
        /// The is checks also match derived types, so an ArgumentNullException becomes 400. Any
        /// unlisted type gives 500.
        /// </summary>
        public static HttpStatusCode ErrorToStatusCode(Exception ex)
        {
            var httpStatusCode = HttpStatusCode.InternalServerError;

            if (ex is SerializationException || ex is FormatException || ex is ArgumentException)
                httpStatusCode = HttpStatusCode.BadRequest;
            else if (ex is NotImplementedException || ex is NotSupportedException)
                httpStatusCode = HttpStatusCode.MethodNotAllowed;
            else if (ex is FileNotFoundException)
                httpStatusCode = HttpStatusCode.NotFound;
            else if (ex is AuthenticationException)
                httpStatusCode = HttpStatusCode.Forbidden;

            return httpStatusCode;
        }
        /// <summary>
        /// The round trip is not exact. BadRequest comes back as a plain Exception, and 401 maps to
        /// UnauthorizedAccessException although ErrorToStatusCode never produces 401. Any other
        /// code yields an HttpResponseException carrying that code, without the message.
        /// </summary>
        public static Exception StatusCodeToError(HttpStatusCode statusCode, string message)
        {
            Exception ex = new HttpResponseException(statusCode);

            if (statusCode == HttpStatusCode.BadRequest)
                ex = new Exception(message);
            else if (statusCode == HttpStatusCode.MethodNotAllowed)
                ex = new NotSupportedException(message);
            else if (statusCode == HttpStatusCode.NotFound)
                ex = new FileNotFoundException(message);
            else if (statusCode == HttpStatusCode.Forbidden)
                ex = new AuthenticationException(message);
            else if (statusCode == HttpStatusCode.Unauthorized)
                ex = new UnauthorizedAccessException(message);

            return ex;
        }
        /// <summary>
        /// True for every code of 500 or above and for 429.
        /// </summary>
        public static bool CheckIfStatusCodeIsServerSide(HttpStatusCode StatusCode)
        {
            if (((int)StatusCode >= 500 || StatusCode == HttpStatusCode.TooManyRequests))
            {
                return true;
            }
            else return false;
        }
     }
}
