// Stand-in for the update repository (the server behind the app's named HTTP client "author-alarm-nexus").
// Serves, from a folder laid out as the repository, over HTTP on 127.0.0.1:
//   GET repository/<repo>/metadata.json   -> <folder>/<repo>/metadata.json {version, file, changelog, minVersion, mandatory},
//                                            with "checksum" set to the SHA-1 hex of files/<file>, computed at request time
//   GET repository/<repo>/files/<file>    -> <folder>/<repo>/files/<file>, with Content-Length
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace StandIns.Update;

public sealed class UpdateServer : IDisposable
{
    private readonly string folder;
    private readonly HttpListener listener = new();

    /// <summary>Starts serving <paramref name="folder"/>; port 0 takes a free port.</summary>
    public UpdateServer(string folder, int port = 0)
    {
        this.folder = Path.GetFullPath(folder);
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add(BaseAddress.ToString());
        listener.Start();
        _ = Task.Run(AcceptLoopAsync);
    }

    /// <summary>The address to give the app's settings (ends with /).</summary>
    public Uri BaseAddress { get; }

    private async Task AcceptLoopAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => ServeAsync(context));
        }
    }

    private async Task ServeAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var parts = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
            if (parts is ["repository", var repo, "metadata.json"] && File.Exists(Path.Combine(folder, repo, "metadata.json")))
            {
                var metadata = JsonNode.Parse(await File.ReadAllTextAsync(Path.Combine(folder, repo, "metadata.json")))!;
                await using (var file = File.OpenRead(Path.Combine(folder, repo, "files", (string)metadata["file"]!)))
                    metadata["checksum"] = Convert.ToHexStringLower(await SHA1.HashDataAsync(file));
                var body = System.Text.Encoding.UTF8.GetBytes(metadata.ToJsonString());
                response.ContentType = "application/json";
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body);
            }
            else if (parts is ["repository", var repo2, "files", var name] && File.Exists(Path.Combine(folder, repo2, "files", name)))
            {
                await using var file = File.OpenRead(Path.Combine(folder, repo2, "files", name));
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = file.Length;
                await file.CopyToAsync(response.OutputStream);
            }
            else
            {
                response.StatusCode = 404;
            }
        }
        catch (Exception)
        {
            response.StatusCode = 500;
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    public void Dispose() => listener.Close();
}
