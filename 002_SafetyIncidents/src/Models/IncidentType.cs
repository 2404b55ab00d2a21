/*
 * Values run from 1 to 9 with no zero member, so default(IncidentType) is unnamed.
 */
namespace SafetyIncidents.Models
{
    public enum IncidentType
    {
        Injury = 1,
        Illness = 2,
        NearMiss = 3,
        Vehicle = 4,
        GeneralLiability = 5,
        PropertyDamage = 6,
        PositiveObservation = 7,
        Inspection = 8,
        InterimControl = 9
    }
}
