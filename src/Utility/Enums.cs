/*
 * Holds shared enumerations; ProgressMessageType classifies status messages.
 */
namespace DRADEREX.Eclipse.Toolbox.Utility;

public static class Enums
{
    public enum ProgressMessageType { Uninitialized = 0, Info = 1, Done = 2, Error = 3 };
}
