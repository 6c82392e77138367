// Stand-in for Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand (not the real library).
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
