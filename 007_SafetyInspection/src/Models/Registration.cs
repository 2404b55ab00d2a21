/*
 * Declares an empty type with no members or behaviour.
 */
namespace SafetyInspection.Models
{
    public class Registration
    {
    }
}
