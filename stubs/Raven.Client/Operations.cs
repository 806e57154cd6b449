// Stand-in for the RavenDB client's maintenance executors, for the Linux/Mono build.
using System.Net.Http;
using System.Threading.Tasks;
using Raven.Client.ServerWide.Operations;

namespace Raven.Client.Documents.Operations;

public class MaintenanceOperationExecutor
{
    internal MaintenanceOperationExecutor(HttpClient http, string url)
    {
        Server = new ServerOperationExecutor(http, url);
    }

    public ServerOperationExecutor Server { get; }
}
