// Stand-in for Xamarin.Essentials' DevicePlatform: the phone's operating system.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only three values here; Xamarin.Essentials also defines UWP, macOS and others.
    /// </summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _DevicePlatform;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        private DevicePlatform(string devicePlatform) => _DevicePlatform = devicePlatform;

        public bool Equals(DevicePlatform other) => string.Equals(_DevicePlatform, other._DevicePlatform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _DevicePlatform?.GetHashCode() ?? 0;

        public override string ToString() => _DevicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
