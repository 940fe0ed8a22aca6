/*
 * Holds event name string constants; STARTWS is the only one defined.
 */
namespace Keysight.TestingLab.API.Services.Events
{
    public static class SupportedEventConstants
    {
        public static readonly string STARTWS = "STARTWS";
    }
}
