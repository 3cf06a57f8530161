using System;
using System.Collections.Generic;
using System.IO;

#nullable enable

namespace DraveVo.Core.Utils
{
    /// <summary>
    /// Helper class for dealing with core files.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Every path handed out is recorded so Clear can delete it later.
        /// </summary>
        private static readonly List<string> items = new List<string>();

        /// <summary>
        /// Creates a new temporary filename as a string.
        /// </summary>
        /// <param name="extension">Optional. Sets the extension of this string.</param>
        /// <returns>Temporary filename.</returns>
        public static string CreateTempFilename(string? extension = null)
        {
            // Relative to the current working directory, so the folder moves if that directory
            // changes.
            string fullPath = Path.GetFullPath("temp");
            // Random name in 8.3 form with its own random extension.
            string path = Path.GetRandomFileName();

            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }

            if (extension != null)
            {
                // Replaces the random extension; accepted with or without a leading dot.
                path = Path.ChangeExtension(path, extension);
            }

            string absolutePath = Path.Combine(fullPath, path);
            items.Add(absolutePath);

            return absolutePath;
        }

        /// <summary>
        /// Clears all temporary files.
        /// </summary>
        public static void Clear()
        {
            // Deletes only recorded files that still exist. Paths stay recorded and the folder is
            // kept, so a later call checks them again.
            foreach (string item in items)
            {
                if (File.Exists(item))
                {
                    File.Delete(item);
                }
            }
        }

        /// <summary>
        /// Renames given path with a new name.
        /// </summary>
        /// <param name="path">File path to rename.</param>
        /// <param name="newName">New name to set the file path to.</param>
        /// <returns>File with a new name.</returns>
        public static string Rename(string path, string newName)
        {
            // Keeps the original directory and extension; any extension in newName is replaced,
            // e.g. "/d/a.csv" with "b.txt" gives "/d/b.csv".
            newName = Path.ChangeExtension(newName, Path.GetExtension(path));
            return Path.Combine(Path.GetDirectoryName(path), newName);
        }

        /// <summary>
        /// Appends a suffix to the end of a file path.
        /// </summary>
        /// <param name="path">File path to append to.</param>
        /// <param name="suffix">Suffix to set to the end of file path.</param>
        /// <returns>File with a new name.</returns>
        public static string AppendSuffix(string path, string suffix)
        {
            // Inserted before the extension, e.g. "/d/a.csv" with "_x" gives "/d/a_x.csv".
            string fileName = Path.GetFileNameWithoutExtension(path) + suffix;
            return Rename(path, fileName);
        }

        /// <summary>
        /// Formats the path as an R-friendly string.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>R-friendly string.</returns>
        /// <remarks>On some systems, backslashes can create problems.</remarks>
        public static string FormatRFriendly(string path)
        {
            // Made absolute, then forward slashes and single quotes, e.g. C:\data\x.csv gives
            // 'C:/data/x.csv'.
            path = Path.GetFullPath(path);
            return "'" + path.Replace('\\', '/') + "'";
        }
    }
}
