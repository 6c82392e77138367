using System;

namespace TalveVio.Mobile.Views
{
    /// <summary>
    /// A debug message from the reader page's script, or about a call the page could not take.
    /// </summary>
    public class JSDebug : EventArgs
    {
        public JSDebug(string message)
        {
            this.Message = message;
        }

        public string Message { get; }
    }
}
