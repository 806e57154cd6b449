// Stand-in for Microsoft.PowerShell.ExecutionPolicy (Windows PowerShell hosting), for the Linux/Mono build.
// pwsh on Linux does not enforce execution policies, so the value is only carried along.
namespace Microsoft.PowerShell;

public enum ExecutionPolicy
{
    Unrestricted = 0,
    RemoteSigned = 1,
    AllSigned = 2,
    Restricted = 3,
    Default = 3,
    Bypass = 4,
    Undefined = 5,
}
