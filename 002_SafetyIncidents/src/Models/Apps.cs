/*
 * Single is zero, so it is the default of any unassigned Apps.
 */
namespace SafetyIncidents.Models
{
    public enum Apps
    {
        Single = 0,
        EHS = 1,
        SRUnified = 2
    }
}
