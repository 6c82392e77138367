/*
 * Sets the status bar color, optionally with a dark tint.
 */
namespace TalveVio.Mobile.Core
{
    public interface IStatusBarThemeChangeService
    {
        void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint = false);
    }
}
