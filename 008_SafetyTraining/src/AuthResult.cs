namespace SafetyTraining
{
    /// <summary>
    /// The values Variables.Auth holds: 0 after logout (or before any login), 1 after a login.
    /// </summary>
    public static class AuthResult
    {
        public const int Blocked = 0;
    }
}
