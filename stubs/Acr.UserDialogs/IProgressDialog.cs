// Stand-in for Acr.UserDialogs.IProgressDialog (not the real library): disposing it hides the
// loading indicator.
using System;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
    }
}
