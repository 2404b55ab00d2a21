/*
 * Incident is zero, so it is the default of an unassigned PhotoType.
 */
namespace SafetyIncidents.Models
{
    public enum PhotoType
    {
        Incident = 0,
        Vehicle = 1,
        OtherDamage = 2
    }
}
