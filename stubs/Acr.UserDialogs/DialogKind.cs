// Stand-in for Acr.UserDialogs (not the real library): what kind of dialog is on the screen.
namespace Acr.UserDialogs
{
    public enum DialogKind
    {
        Alert,
        Toast,
        Loading
    }
}
