// Stand-in for System.ServiceProcess.TimeoutException (Windows service manager), for the Linux/Mono build.
// Internal: a public type of this name makes `TimeoutException` ambiguous (CS0104) in program files that
// import both System and System.ServiceProcess. Callers catch it as Exception.
namespace System.ServiceProcess;

internal sealed class TimeoutException : SystemException
{
    public TimeoutException(string message)
        : base(message)
    {
    }
}
