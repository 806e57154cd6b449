// Stand-in for the RavenDB client's server-wide operations, for the Linux/Mono build.
// CreateDatabaseOperation is sent as PUT {url}admin/databases?name=<name>&replicationFactor=<n> with the
// database record as JSON: 409 means the database exists (ConcurrencyException).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Raven.Client.Exceptions;

namespace Raven.Client.ServerWide.Operations;

public class CreateDatabaseOperation
{
    public CreateDatabaseOperation(DatabaseRecord databaseRecord, int replicationFactor = 1)
    {
        DatabaseRecord = databaseRecord ?? throw new ArgumentNullException(nameof(databaseRecord));
        ReplicationFactor = replicationFactor;
    }

    public DatabaseRecord DatabaseRecord { get; }

    public int ReplicationFactor { get; }
}

public class ServerOperationExecutor
{
    private readonly HttpClient _http;
    private readonly string _url;

    internal ServerOperationExecutor(HttpClient http, string url)
    {
        _http = http;
        _url = url;
    }

    /// <summary>
    /// This returns a plain Task with no result, unlike the RavenDB client, whose SendAsync for
    /// this operation yields a DatabasePutResult.
    /// </summary>
    public async Task SendAsync(CreateDatabaseOperation operation)
    {
        var name = operation.DatabaseRecord.DatabaseName;
        var uri = $"{_url}admin/databases?name={Uri.EscapeDataString(name)}&replicationFactor={operation.ReplicationFactor}";
        var body = new StringContent(operation.DatabaseRecord.ToJson(), Encoding.UTF8, "application/json");
        HttpResponseMessage response;
        try
        {
            response = await _http.PutAsync(uri, body).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            throw new RavenException($"Could not reach the server at {_url}: {ex.Message}", ex);
        }

        using (response)
        {
            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                throw new ConcurrencyException($"Database '{name}' already exists!");
            }

            if (!response.IsSuccessStatusCode)
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new RavenException($"Creating database '{name}' failed: {(int)response.StatusCode} {response.StatusCode}. {text}".TrimEnd());
            }
        }
    }
}
