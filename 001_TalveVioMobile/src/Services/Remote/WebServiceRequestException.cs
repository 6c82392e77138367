using System;
using System.Net;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// The server answered with an error status other than an authentication failure.
    /// </summary>
    public class WebServiceRequestException : Exception
    {
        public WebServiceRequestException(HttpStatusCode statusCode, string responseContent)
            : base($"The request failed with {(int)statusCode} {statusCode}.")
        {
            StatusCode = statusCode;
            ResponseContent = responseContent;
        }

        public string ResponseContent { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
