// Stand-in for Acr.UserDialogs.UserDialogs (not the real library): the shared instance, which
// also carries the screen state (Shown) and takes answers (Answer).
namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static UserDialogsImplementation Instance { get; } = new UserDialogsImplementation();
    }
}
