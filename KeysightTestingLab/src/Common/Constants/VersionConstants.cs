/*
 * VersionString is built once at type initialisation as "0.5.1" and does not follow later field
 * changes.
 */
namespace Keysight.TestingLab.Common.Constants
{
    public class VersionConstants
    {
        public VersionConstants() { }
        public static int Major = 0;
        public static int Minor = 5;
        public static int Patch = 1;
        public static string VersionString = Major + "." + Minor + "." + Patch;
    }
}
