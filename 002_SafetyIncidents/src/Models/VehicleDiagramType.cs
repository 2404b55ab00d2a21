/*
 * Values start at 1, so default(VehicleDiagramType) has no name.
 */
namespace SafetyIncidents.Models
{
    public enum VehicleDiagramType
    {
        VehicleBodyDamage = 1,
        TrafficSmall = 2,
        TrafficLarge = 3
    }
}
