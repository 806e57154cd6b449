/*
 * Lists seven named scenarios, such as not installed, installing, error and agent version
 * mismatch, for choosing which state to present.
 */
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.WPF.ViewModels;
using DRADEREX.Eclipse.Toolbox.WPF.Controls;

namespace DRADEREX.Eclipse.Toolbox.WPF.MockData;

public enum MockScenario
{
    NotInstalled,
    Installed,
    Installing,
    Error,
    UpToDate,
    AgentVersionMismatch,
    SupervisorManaged
}
