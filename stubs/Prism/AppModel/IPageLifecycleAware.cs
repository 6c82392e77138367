// Stand-in for Prism (not the real library): a view model told when its page appears and
// disappears.
namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
