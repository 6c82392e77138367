using System;

namespace TalveVio.Mobile.Services.Remote
{
    /// <summary>
    /// The server refused the request for want of a valid sign-in (HTTP 401 or 403).
    /// ResponseContent is the body it sent, which may describe why.
    /// </summary>
    public class WebServiceAuthenticationException : Exception
    {
        public WebServiceAuthenticationException(string message, string responseContent = null) : base(message)
        {
            ResponseContent = responseContent;
        }

        public string ResponseContent { get; }
    }
}
