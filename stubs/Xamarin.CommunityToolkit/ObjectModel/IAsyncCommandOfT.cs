// Stand-in for Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand<T> (not the real library).
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand<T> : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
