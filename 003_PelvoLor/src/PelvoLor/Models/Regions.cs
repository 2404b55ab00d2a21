namespace PelvoLor.Models
{
    /// <summary>
    /// Row of a company's list kept in the local database, read through Database.GetItemsAsync.
    /// </summary>
    public class Regions
    {
        public string CompanyID { get; set; }
    }
}
