// Stand-in for Xamarin.Essentials' DeviceIdiom: the kind of device (this machine stands in for a phone).
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Phone here; Xamarin.Essentials also defines Tablet, Desktop and others.
    /// </summary>
    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _DeviceIdiom;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        private DeviceIdiom(string deviceIdiom) => _DeviceIdiom = deviceIdiom;

        public bool Equals(DeviceIdiom other) => string.Equals(_DeviceIdiom, other._DeviceIdiom);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _DeviceIdiom?.GetHashCode() ?? 0;

        public override string ToString() => _DeviceIdiom ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }
}
