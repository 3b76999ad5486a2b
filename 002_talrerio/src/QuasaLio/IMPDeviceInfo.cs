/*
 * Contract with one device check, IsiPhoneX, returning a bool.
 */
namespace QuasaLio
{
    public interface IMPDeviceInfo
    {
        bool IsiPhoneX();
    }
}
