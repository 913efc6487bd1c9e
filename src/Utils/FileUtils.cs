/*
 * Thin wrappers over System.IO for the driver's file checks, text reads and binary writes, plus
 * resRoot, the shared root folder that tests and the host reassign.
 */
using System.IO;
using UnityEngine;

namespace Zero.Plugins.Utils
{
    public static class FileUtils
    {
        // The root of the driver's files; the game may point it elsewhere.
        public static string resRoot = Application.persistentDataPath;

        public static bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static string ReadTxtFromFile(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public static void CreateBinFile(string filePath, byte[] bytes)
        {
            // CreateDirectory makes every missing parent and does nothing if the folder exists, so
            // a file can be written into a new subfolder.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, bytes);
        }
    }
}
