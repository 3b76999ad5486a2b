/*
 * Contract for checking camera permission on the device.
 */
namespace QuasaLio.Helpers
{
    public interface ICheckPermission
    {
        void CheckCameraPermissions();
    }
}
