namespace PelbeLor.Models
{
    /// <summary>
    /// Account settings (GetAccountSettings); "Y" means yes.
    /// </summary>
    public class AccountSetting
    {
        public string Master { get; set; }
        public string UseCompany { get; set; }
    }
}
