// Stand-in for the RavenDB client's exceptions, for the Linux/Mono build.
using System;

namespace Raven.Client.Exceptions;

public class RavenException : Exception
{
    public RavenException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}

/// <summary>Thrown when the server answers 409 Conflict (e.g. the database already exists).</summary>
public class ConcurrencyException : RavenException
{
    public ConcurrencyException(string message)
        : base(message)
    {
    }
}
