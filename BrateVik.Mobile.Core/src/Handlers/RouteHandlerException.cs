using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// A request that ends with an error status; HandlerError is the error body a server answered.
    /// </summary>
    public class RouteHandlerException : Exception
    {
        public RouteHandlerException(HttpStatusCode statusCode, string message = null, Exception inner = null)
            : base(message ?? statusCode.ToString(), inner)
        {
            StatueCode = statusCode;
        }

        public HttpStatusCode StatueCode { get; }

        public JToken HandlerError { get; set; }
    }
}
