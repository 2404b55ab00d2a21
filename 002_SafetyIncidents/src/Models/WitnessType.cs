/*
 * Both equals Witness | Claimant numerically, yet the enum has no Flags attribute.
 */
namespace SafetyIncidents.Models
{
    public enum WitnessType
    {
        Witness = 1,
        Claimant = 2,
        Both = 3
    }
}
