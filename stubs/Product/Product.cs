// Stand-in for this Linux/Mono build: the DRADEREX/vendor product executables the Toolbox manages
// (RavenDB server, Eclipse Pro server and agent, Supervisor service, Eclipse Classic xllink/xlshdown).
// One source for all of them: the behaviour comes from the AssemblyTitle ("raven", "server", "agent",
// "supervisor", "xllink", "xlshdown") and the version from the AssemblyFileVersion compiled in beside it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

static class Product
{
    static string Kind;
    static string FileVersion; // four parts, e.g. 6.0.105.0
    static string ExeDir;
    static readonly object Gate = new object();

    static int Main(string[] args)
    {
        var asm = Assembly.GetExecutingAssembly();
        var title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));
        var fv = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyFileVersionAttribute));
        Kind = title == null ? "" : title.Title;
        FileVersion = fv == null ? "0.0.0.0" : fv.Version;
        ExeDir = Path.GetDirectoryName(Path.GetFullPath(asm.Location));
        Log("starting " + Kind + " " + FileVersion + " pid " + Process.GetCurrentProcess().Id);

        switch (Kind)
        {
            case "raven": Serve(58085, Raven); return 0;
            case "server": WriteServerConfig(); Serve(8080, Server); return 0;
            case "agent": WriteAgentLog(); Serve(8081, Agent); return 0;
            case "supervisor": WriteSupervisorLog(); Thread.Sleep(Timeout.Infinite); return 0;
            case "xllink": return XlLink();
            case "xlshdown": return XlShutdown();
            default: Console.Error.WriteLine("unknown product kind '" + Kind + "'"); return 2;
        }
    }

    static void Log(string line)
    {
        Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line);
    }

    static string Parts(int n)
    {
        var p = FileVersion.Split('.');
        return string.Join(".", p, 0, Math.Min(n, p.Length));
    }

    // ---------- HTTP plumbing ----------

    class Reply
    {
        public int Status = 200;
        public string Type = "application/json";
        public string Body = "";
        public Reply(int status, string body, string type) { Status = status; Body = body; if (type != null) Type = type; }
    }

    static Reply Json(int status, string body) { return new Reply(status, body, "application/json; charset=utf-8"); }
    static Reply Text(int status, string body) { return new Reply(status, body, "text/plain; charset=utf-8"); }

    static void Serve(int port, Func<HttpListenerRequest, string, Reply> handler)
    {
        HttpListener listener = null;
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (true)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            try { listener.Start(); break; }
            catch (Exception e)
            {
                try { listener.Close(); } catch { }
                if (DateTime.UtcNow > deadline) { Log("cannot listen on port " + port + ": " + e.Message); Environment.Exit(1); }
                Thread.Sleep(500);
            }
        }
        Log("listening on port " + port);
        while (true)
        {
            var ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Answer(ctx, handler));
        }
    }

    static void Answer(HttpListenerContext ctx, Func<HttpListenerRequest, string, Reply> handler)
    {
        Reply reply;
        try
        {
            string body = "";
            if (ctx.Request.HasEntityBody)
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            reply = handler(ctx.Request, body) ?? Text(404, "Not found");
        }
        catch (Exception e) { reply = Text(500, e.Message); }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(reply.Body);
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.Type;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception e) { Log("reply failed: " + e.Message); }
    }

    static string RequestPath(HttpListenerRequest req) { return req.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant(); }

    static string Quote(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (var c in s)
        {
            if (c == '"' || c == '\\') sb.Append('\\').Append(c);
            else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
            else sb.Append(c);
        }
        return sb.Append('"').ToString();
    }

    // ---------- RavenDB ----------

    static string DatabasesFile { get { return Path.Combine(ExeDir, "databases.txt"); } }

    static List<string> Databases()
    {
        var list = new List<string>();
        if (File.Exists(DatabasesFile))
            foreach (var line in File.ReadAllLines(DatabasesFile))
                if (line.Trim().Length > 0) list.Add(line.Trim());
        return list;
    }

    static string FindDatabase(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var db in Databases())
            if (string.Equals(db, name, StringComparison.OrdinalIgnoreCase)) return db;
        return null;
    }

    static Reply Raven(HttpListenerRequest req, string body)
    {
        var path = RequestPath(req);
        var method = req.HttpMethod.ToUpperInvariant();
        if (path == "" && method == "GET")
            return new Reply(200, "<!DOCTYPE html><title>RavenDB Studio</title>", "text/html; charset=utf-8");
        if (path == "/build/version" && method == "GET")
            return Json(200, "{\"ProductVersion\":" + Quote(Parts(2)) + ",\"FullVersion\":" + Quote(Parts(3)) + "}");
        if (path == "/admin/databases")
        {
            var name = req.QueryString["name"];
            if (string.IsNullOrEmpty(name))
            {
                var m = Regex.Match(body, "\"DatabaseName\"\\s*:\\s*\"([^\"]+)\"");
                if (m.Success) name = m.Groups[1].Value;
            }
            if (string.IsNullOrEmpty(name)) return Json(400, "{\"Message\":\"A database name is required\"}");
            lock (Gate)
            {
                var found = FindDatabase(name);
                if (method == "GET")
                    return found == null ? Json(404, "{\"Message\":" + Quote("Database " + name + " does not exist") + "}")
                                         : Json(200, "{\"DatabaseName\":" + Quote(found) + ",\"Disabled\":false}");
                if (method == "PUT")
                {
                    if (found != null) return Json(409, "{\"Message\":" + Quote("Database " + found + " already exists") + "}");
                    // Only the name is kept, as a line appended to databases.txt; the rest of the
                    // record, such as DocumentsCompression, and the replicationFactor argument are
                    // ignored, whereas a RavenDB server stores the whole database record.
                    File.AppendAllText(DatabasesFile, name + "\n");
                    return Json(201, "{\"Name\":" + Quote(name) + ",\"RaftCommandIndex\":" + Databases().Count + ",\"NodesAddedTo\":[]}");
                }
            }
            return Json(405, "{\"Message\":\"Method not allowed\"}");
        }
        var seg = path.Split('/');
        if (seg.Length == 4 && seg[1] == "databases" && seg[3] == "stats" && method == "GET")
        {
            var found = FindDatabase(Uri.UnescapeDataString(req.Url.AbsolutePath.Split('/')[2]));
            if (found == null) return Json(404, "{\"Message\":\"Database does not exist\"}");
            // Document and index counts are always 0 and the size always 0 Bytes here, whatever
            // was created, unlike a RavenDB server, which reports the database's actual counts and
            // size.
            return Json(200, "{\"DatabaseName\":" + Quote(found) + ",\"CountOfDocuments\":0,\"CountOfIndexes\":0,\"SizeOnDisk\":{\"HumaneSize\":\"0 Bytes\"}}");
        }
        return null;
    }

    // ---------- Eclipse Pro server / agent ----------

    static void WriteServerConfig()
    {
        var dir = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse.Server\");
        Directory.CreateDirectory(dir);
        var file = Path.Combine(dir, "ServerConfig.json");
        string id = null;
        if (File.Exists(file))
        {
            var m = Regex.Match(File.ReadAllText(file), "\"ServerId\"\\s*:\\s*\"([^\"]+)\"");
            if (m.Success) id = m.Groups[1].Value;
        }
        if (id == null) id = Guid.NewGuid().ToString();
        File.WriteAllText(file, "{\"ServerId\":" + Quote(id) + ",\"RavenUrl\":\"http://localhost:58085\",\"RavenDatabase\":\"Eclipse\"}");
    }

    static Reply Server(HttpListenerRequest req, string body)
    {
        var path = RequestPath(req);
        if (path == "/api/systeminfo") return Json(200, "{\"version\":" + Quote(FileVersion) + "}");
        if (path == "/health") return Text(200, "Healthy");
        return null;
    }

    static void WriteAgentLog()
    {
        var dir = Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse.Agent\");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, "agent.log"),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " DRADEREX.Eclipse.Agent " + FileVersion + " started\n");
    }

    static Reply Agent(HttpListenerRequest req, string body)
    {
        var path = RequestPath(req);
        if (path == "/api/system/version") return Text(200, FileVersion);
        if (path == "/health") return Text(200, "Healthy");
        return null;
    }

    // ---------- Supervisor ----------

    static void WriteSupervisorLog()
    {
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DRADEREX Controls\DRADEREX.Eclipse\logs");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, "supervisor.log"),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " DRADEREX.Eclipse.Supervisor " + FileVersion + " started\n");
    }

    // ---------- Eclipse Classic ----------

    static int XlLink()
    {
        var me = Process.GetCurrentProcess();
        // Mono lists another process under its executable's file name, the runtime "mono-sgen",
        // whatever assembly it runs (the main module is that file). So xllink runs again through a
        // link to the runtime named "xllink", for the Toolbox's running check to see it.
        var runtime = me.MainModule.FileName;
        if (Path.GetFileName(runtime) != "xllink")
        {
            var named = Path.Combine(Path.GetTempPath(), "mono-as-xllink", "xllink");
            if (!File.Exists(named))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(named));
                Process.Start(new ProcessStartInfo("cp", "\"" + runtime + "\" \"" + named + "\"") { UseShellExecute = false }).WaitForExit();
            }
            Process.Start(new ProcessStartInfo(named, "\"" + Assembly.GetExecutingAssembly().Location + "\"") { UseShellExecute = false });
            return 0;
        }
        var logs = Path.Combine(ExeDir, "logs");
        Directory.CreateDirectory(logs);
        File.AppendAllText(Path.Combine(logs, "xllink.log"),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " xllink " + FileVersion + " started pid " + me.Id + "\n");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static int XlShutdown()
    {
        var self = Process.GetCurrentProcess().Id;
        int n = 0;
        foreach (var p in Process.GetProcesses())
        {
            string name;
            try { name = p.ProcessName; } catch { continue; }
            if (p.Id == self) continue;
            if (name.IndexOf("xllink", StringComparison.OrdinalIgnoreCase) < 0 && name.IndexOf("xlcomm", StringComparison.OrdinalIgnoreCase) < 0) continue;
            try { p.Kill(); n++; Log("stopped " + name + " pid " + p.Id); } catch (Exception e) { Log("could not stop pid " + p.Id + ": " + e.Message); }
        }
        Log("xlshdown: " + n + " process(es) stopped");
        return 0;
    }
}
