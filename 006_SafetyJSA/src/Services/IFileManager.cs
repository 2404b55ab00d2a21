/*
 * Maps images and files to stored names and back to full paths; SqliteDatabase stores the saved
 * name in its rows and converts it before reading.
 */
using System.Threading.Tasks;
using Sri.Xamarin.Controls;

namespace SafetyJSA.Services
{
    public interface IFileManager
    {
        Task<string> ConvertToSavedPath(string fullPath, FileType fileType);
        string ConvertToSavedPath(byte[] imageBytes, FileType fileType);
        string ConvertToFullPath(string fileName);
        void Delete(string fileName);
        void DeleteAll();
        string Copy(string fileName);
        string CreatePdfFilePath(string fileName);
        string GetDatabaseFilePath();
    }
}
