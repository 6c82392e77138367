namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// Reply to a sign-in. A failed sign-in leaves the tokens empty and carries the
    /// server's message.
    /// </summary>
    public class LogInResponse
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string FullName { get; set; }

        public bool Succeeded { get; set; }

        public bool IsLockedOut { get; set; }

        public string Message { get; set; }
    }
}
