/*
 * Exposes an identifier for the device the app runs on.
 */
namespace TalveVio.Mobile.Core
{
    public interface IDeviceInfoService
    {
        string DeviceID { get; }
    }
}
