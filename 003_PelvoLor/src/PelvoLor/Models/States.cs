namespace PelvoLor.Models
{
    /// <summary>
    /// Row of the state list kept in the local database, read through Database.GetItemsAsync.
    /// </summary>
    public class States
    {
    }
}
