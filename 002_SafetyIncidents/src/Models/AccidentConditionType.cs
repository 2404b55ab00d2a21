/*
 * Explicit values skip 7 and 8, and casting either still yields an unnamed value.
 */
namespace SafetyIncidents.Models
{
    public enum AccidentConditionType
    {
        Weather = 1,
        Roadway = 2,
        RoadSurface = 3,
        RoadCondition = 4,
        RoadCharacter = 5,
        LightCondition = 6,
        TrafficControl = 9,
        OccurredIn = 10
    }
}
