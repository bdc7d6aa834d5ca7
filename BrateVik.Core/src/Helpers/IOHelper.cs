/*
 * Creates a directory only when it does not already exist.
 */
using System.IO;

namespace BrateVik.Core.Helpers
{
    public static class IOHelper
    {
        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }
    }
}
