using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DRADEREX.Eclipse.Toolbox.Models;

/// <summary>
/// Change notices shared by the states: a setter raises its own name only when the value changes,
/// then the names of the computed properties that read it.
/// </summary>
public abstract class ObservableState : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void Set<T>(ref T field, T value, string[]? computed = null, [CallerMemberName] string name = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        foreach (var computedName in computed ?? [])
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(computedName));
        }
    }

    /// <summary>
    /// Version's comparison operators throw on null under .NET Framework, so an unknown version is
    /// never newer and never older.
    /// </summary>
    protected static bool IsNewer(Version? available, Version? installed)
    {
        return available != null && installed != null && available > installed;
    }
}
