/*
 * Three app variants, with default underlying values 0, 1 and 2.
 */
namespace PelvoLor.Models
{
    public enum Apps
    {
        Single,
        EHS,
        Unified
    }
}
