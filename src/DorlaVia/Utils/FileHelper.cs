/*
 * File checks for code that waits on files other parts of the system write, such as screenshots.
 */
using System;
using System.IO;

namespace DorlaVia.Utils
{
    public static class FileHelper
    {
        /// <summary>
        /// Returns null when the file can be opened for reading and writing, else the error that
        /// kept it from opening (a missing file, a lock held by its writer, no access).
        /// </summary>
        public static Exception IsFileLocked(string path)
        {
            try
            {
                using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return null;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return exception;
            }
        }
    }
}
