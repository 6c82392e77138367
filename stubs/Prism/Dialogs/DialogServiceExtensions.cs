// Stand-in for Prism (not the real library).
using System.Threading.Tasks;

namespace Prism.Services.Dialogs
{
    public static class DialogServiceExtensions
    {
        public static Task<IDialogResult> ShowDialogAsync(this IDialogService dialogService, string name, IDialogParameters parameters = null)
        {
            var result = new TaskCompletionSource<IDialogResult>();
            dialogService.ShowDialog(name, parameters, x => result.TrySetResult(x));
            return result.Task;
        }
    }
}
