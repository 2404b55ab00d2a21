namespace SafetyTraining.Services
{
    /// <summary>
    /// Kinds of stored file; each has its own name prefix and extension.
    /// </summary>
    public enum FileType
    {
        Pdf,
        Photo,
        Signature
    }
}
