// Stand-in for the RavenDB client's database record, for the Linux/Mono build.
using System.Text;

namespace Raven.Client.ServerWide;

public class DatabaseRecord
{
    public DatabaseRecord()
    {
    }

    public DatabaseRecord(string databaseName)
    {
        DatabaseName = databaseName;
    }

    public string DatabaseName { get; set; }

    public DocumentsCompressionConfiguration DocumentsCompression { get; set; }

    internal string ToJson()
    {
        var json = new StringBuilder("{\"DatabaseName\":").Append(Quote(DatabaseName));
        if (DocumentsCompression != null)
        {
            json.Append(",\"DocumentsCompression\":{\"CompressRevisions\":")
                .Append(DocumentsCompression.CompressRevisions ? "true" : "false")
                .Append(",\"CompressAllCollections\":")
                .Append(DocumentsCompression.CompressAllCollections ? "true" : "false")
                .Append('}');
        }

        return json.Append('}').ToString();
    }

    private static string Quote(string value)
    {
        if (value == null)
        {
            return "null";
        }

        var json = new StringBuilder("\"");
        foreach (var c in value)
        {
            if (c == '"' || c == '\\')
            {
                json.Append('\\').Append(c);
            }
            else if (c < ' ')
            {
                json.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else
            {
                json.Append(c);
            }
        }

        return json.Append('"').ToString();
    }
}

/// <summary>
/// Only the two flags exist here; the RavenDB client's class also has a Collections list naming
/// which collections to compress.
/// </summary>
public class DocumentsCompressionConfiguration
{
    public bool CompressRevisions { get; set; }

    public bool CompressAllCollections { get; set; }
}
