namespace TalveVio.Mobile.Models
{
    /// <summary>
    /// The member names are the replies of the sign-up endpoint.
    /// </summary>
    public enum SignUpResponse
    {
        Succeeded,
        DuplicateEmail,
        PasswordComplexity,
        Failed
    }
}
