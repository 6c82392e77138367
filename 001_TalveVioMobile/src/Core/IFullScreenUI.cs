/*
 * Switches the current screen into and out of full-screen mode.
 */
namespace TalveVio.Mobile.Core
{
    public interface IFullScreenUI
    {
        void EnterFullScreenUI();

        void ExitFullScreenUI();
    }
}
