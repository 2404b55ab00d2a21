using System.Threading.Tasks;

namespace SafetyTraining.Services
{
    /// <summary>
    /// Stored files (photos, signatures, PDFs) and the database's location.
    /// </summary>
    public interface IFileManager
    {
        Task<string> ConvertToSavedPath(string fullPath, FileType fileType);
        string ConvertToFullPath(string fileName);
        void DeleteAll();
        string CreatePdfFilePath(string fileName);
        string GetDatabaseFilePath();
    }
}
