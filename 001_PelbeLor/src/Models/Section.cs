namespace PelbeLor.Models
{
    /// <summary>
    /// One section of a form (LoadSections).
    /// </summary>
    public class Section
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
