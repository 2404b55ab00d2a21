using System;

namespace PelbeLor.Models
{
    /// <summary>
    /// The heading of a form (LoadInspectionDetails).
    /// </summary>
    public class FormDetail
    {
        public DateTime DateAndTime { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Colors { get; set; }
    }
}
