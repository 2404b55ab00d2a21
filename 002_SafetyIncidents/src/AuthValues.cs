namespace SafetyIncidents
{
    /// <summary>
    /// Values of Variables.Auth: 0 is signed out, 1 is signed in with a user name
    /// (LoadVariablesAfterSuccessfulLogin).
    /// </summary>
    public static class AuthValues
    {
        public const int Username = 1;
    }
}
