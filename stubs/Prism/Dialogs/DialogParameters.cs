// Stand-in for Prism (not the real library).
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }
}
