// Stand-in for the Plugin.Permissions package (not served by NuGet): a desktop grants every permission (the camera included).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Answers every permission check or request as granted without asking, and never calls for a
    /// rationale; Plugin.Permissions instead reports the device's real status, which can be denied.
    /// </summary>
    public enum Permission { Camera }

    public enum PermissionStatus { Denied, Granted }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        /// <summary>Called by 001's MainActivity; the Android Permission[] is taken as object. Nothing to do here.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }
}
