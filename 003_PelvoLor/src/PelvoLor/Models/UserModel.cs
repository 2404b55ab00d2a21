namespace PelvoLor.Models
{
    /// <summary>
    /// The signed-in user of the setup API; App.DeviceScreen reads CurrentUser.
    /// </summary>
    public class UserModel
    {
        public static UserModel CurrentUser { get; set; }

        public int UserID { get; set; }
    }
}
