namespace SafetyInspection.Models
{
    /// <summary>
    /// Named by the item detail page's imports.
    /// </summary>
    public static class ItemInspection
    {
    }
}
