/*
 * One member that returns the database file path as a string.
 */
namespace PelvoLor.Services
{
    public interface IFileManager
    {
        string GetDatabaseFilePath();
    }
}
