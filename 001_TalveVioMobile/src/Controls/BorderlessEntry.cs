using Xamarin.Forms;

namespace TalveVio.Mobile.Controls
{
    /// <summary>
    /// An entry that the platform renderer draws without its underline or border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
