/*
 * Holds the file names of the local and server version lists.
 */
namespace Zero.Plugins.Common
{
    public static class DriverCommPaths
    {
        public const string LocalDriverVerFilePath = "DriverVersion_local.txt";
        public const string ServerDriverVerFilePath = "DriverVersion_server.txt";
    }
}
