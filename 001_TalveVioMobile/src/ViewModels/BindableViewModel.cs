/*
 * A shared base for bindable view models that adds nothing to Prism's BindableBase.
 */
namespace TalveVio.Mobile.ViewModels
{
    using Prism.Mvvm;

    public class BindableViewModel : BindableBase
    {
    }
}
