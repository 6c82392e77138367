// Stand-in for Acr.UserDialogs.IUserDialogs (not the real library): the members the app calls.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null);

        void HideLoading();

        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        IDisposable Toast(string title);
    }
}
