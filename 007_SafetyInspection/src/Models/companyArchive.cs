/*
 * Holds only a customer id; when unset, it reads 0.
 */
namespace SafetyInspection.Models
{
    public class companyArchive
    {
        public int CustomerId { get; set; }
    }
}
