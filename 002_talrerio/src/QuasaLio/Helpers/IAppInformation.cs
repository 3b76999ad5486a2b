/*
 * Contract for reading the app's version, name and build number plus device and system details.
 */
namespace QuasaLio.Helpers
{
    public interface IAppInformation
    {
        string GetVersion();
        string GetName();
        int GetBuild();
        string GetDeviceName();
        string GetSystemVersionName();
        string GetSystemVersionModel();
        string GetDeviceHardwareName();
    }
}
