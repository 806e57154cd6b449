// Stand-in for the RavenDB client's document store, for the Linux/Mono build.
// Holds the server URLs and one HttpClient; only the server maintenance operations are offered.
using System;
using System.Net.Http;
using Raven.Client.Documents.Operations;

namespace Raven.Client.Documents;

public interface IDocumentStore : IDisposable
{
    string[] Urls { get; }

    MaintenanceOperationExecutor Maintenance { get; }

    IDocumentStore Initialize();
}

public class DocumentStore : IDocumentStore
{
    private HttpClient _http;
    private MaintenanceOperationExecutor _maintenance;

    public string[] Urls { get; set; }

    public MaintenanceOperationExecutor Maintenance =>
        _maintenance ?? throw new InvalidOperationException("The document store must be initialized first.");

    public IDocumentStore Initialize()
    {
        if (_maintenance != null)
        {
            return this;
        }

        if (Urls == null || Urls.Length == 0 || string.IsNullOrWhiteSpace(Urls[0]))
        {
            throw new InvalidOperationException("Document store URLs cannot be empty.");
        }

        _http = new HttpClient();
        _maintenance = new MaintenanceOperationExecutor(_http, Urls[0].TrimEnd('/') + "/");
        return this;
    }

    public void Dispose() => _http?.Dispose();
}
