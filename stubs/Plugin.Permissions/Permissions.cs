// Stand-in for Plugin.Permissions: permission states kept per permission type; the host grants or denies.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission { }
    public class CameraPermission : BasePermission { }
    public class MicrophonePermission : BasePermission { }

    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();
        public readonly Dictionary<Type, PermissionStatus> Statuses = new Dictionary<Type, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            => Task.FromResult(Statuses.TryGetValue(typeof(T), out var s) ? s : PermissionStatus.Unknown);
    }
}
