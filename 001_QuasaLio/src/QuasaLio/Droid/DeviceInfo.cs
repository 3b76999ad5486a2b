/*
 * The Android side of the device-info dependency, where IsiPhoneX always returns false.
 */
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(QuasaLio.Droid.DeviceInfo))]
namespace QuasaLio.Droid
{
    public class DeviceInfo : IMPDeviceInfo
    {
        public bool IsiPhoneX()
        {
            return false;
        }
    }
}
