/*
 * Plain carrier for the registration form's fields, all strings. The class checks nothing itself,
 * not even whether ConfirmEmail matches Email or whether any field is filled.
 */
namespace SafetyTraining.Models
{
    /// <summary>
    /// What the registration form sends to create an account.
    /// </summary>
    public class RegistrationView
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string ConfirmEmail { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string CellPhone { get; set; }
        public string Company { get; set; }
    }
}
