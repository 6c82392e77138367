// Stand-in for Mono.Android (not the real library). The app imports Android.Bluetooth but uses
// nothing from it, so the namespace holds only this empty type.
namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter
    {
    }
}
