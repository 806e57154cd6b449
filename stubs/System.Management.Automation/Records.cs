// Stand-in for the stream record types of Windows PowerShell hosting, for the Linux/Mono build.
using System.Collections.Generic;

namespace System.Management.Automation;

public sealed class ErrorRecord
{
    public ErrorRecord(Exception exception)
    {
        Exception = exception ?? throw new ArgumentNullException(nameof(exception));
    }

    public Exception Exception { get; }

    public override string ToString() => Exception.Message;
}

public sealed class InformationRecord
{
    public InformationRecord(object messageData)
    {
        MessageData = messageData;
    }

    public object MessageData { get; }

    public override string ToString() => MessageData?.ToString() ?? string.Empty;
}

/// <summary>The error a script reported, or the one that stopped it.</summary>
public class RuntimeException : SystemException
{
    public RuntimeException(string message)
        : base(message)
    {
    }
}

public sealed class DataAddedEventArgs : EventArgs
{
    internal DataAddedEventArgs(int index)
    {
        Index = index;
    }

    public int Index { get; }
}

/// <summary>A growing list of records; DataAdded is raised after each one is added.</summary>
public sealed class PSDataCollection<T>
{
    private readonly List<T> _items = new List<T>();

    public event EventHandler<DataAddedEventArgs> DataAdded;

    public int Count
    {
        get { lock (_items) { return _items.Count; } }
    }

    public T this[int index]
    {
        get { lock (_items) { return _items[index]; } }
    }

    public void Add(T item)
    {
        int index;
        lock (_items)
        {
            _items.Add(item);
            index = _items.Count - 1;
        }

        DataAdded?.Invoke(this, new DataAddedEventArgs(index));
    }
}

public sealed class PSDataStreams
{
    internal PSDataStreams()
    {
    }

    public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();

    public PSDataCollection<InformationRecord> Information { get; } = new PSDataCollection<InformationRecord>();
}
