// Stand-in for Acr.UserDialogs (not the real library): what Loading() and Toast() hand out;
// disposing it takes the loading indicator or toast off the screen.
namespace Acr.UserDialogs
{
    internal sealed class DialogHandle : IProgressDialog
    {
        private readonly UserDialogsImplementation owner;
        private readonly ShownDialog shown;

        public DialogHandle(UserDialogsImplementation owner, ShownDialog shown)
        {
            this.owner = owner;
            this.shown = shown;
        }

        public void Dispose() => owner.Hide(shown);
    }
}
