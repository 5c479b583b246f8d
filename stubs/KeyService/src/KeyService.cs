// Stand-in for the remote key-calculation service (GSM-Atlas) behind the app's named HTTP client "gsm-atlas"
// (DORNEVAN.Bussiness KeyCalculateHandler). HTTP on 127.0.0.1, JSON bodies with camelCase names (the Gsm* classes of DORNEVAN.Bussiness):
//   POST calc   {apikey, descriptorId, data: base64 autostart-in data} -> {requestId, status: "queued", numberInQueue, ...};
//               a descriptor it does not support: {status: "error", result: 201 (AlgoNotSupported)}
//   POST status {apikey, requestId} -> the request's next state: "in_progress" (progress 50), then "done"
//               (progress 100, result 0, outputData: base64 of the key derived from the descriptor id and the data)
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;

namespace StandIns.Keys;

public sealed class KeyService : IDisposable
{
    public const int AlgoNotSupported = 201;

    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly HttpListener listener = new();
    private readonly IReadOnlySet<uint>? supportedDescriptors;
    private readonly ConcurrentDictionary<string, Calculation> calculations = new();

    /// <summary>Starts serving; <paramref name="supportedDescriptors"/> null supports every descriptor, port 0 takes a free port.</summary>
    public KeyService(IEnumerable<uint>? supportedDescriptors = null, int port = 0)
    {
        this.supportedDescriptors = supportedDescriptors?.ToHashSet();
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

    /// <summary>The output data the service computes for a descriptor and its input data.</summary>
    public static byte[] Calculate(uint descriptorId, byte[] input)
    {
        var key = SHA256.HashData([.. BitConverter.GetBytes(descriptorId), .. input]);
        return input.Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray();
    }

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
            var answer = (context.Request.HttpMethod, context.Request.Url!.AbsolutePath.Trim('/')) switch
            {
                ("POST", "calc") => Start((await JsonSerializer.DeserializeAsync<CalcRequest>(context.Request.InputStream, Json))!),
                ("POST", "status") => Next((await JsonSerializer.DeserializeAsync<StatusRequest>(context.Request.InputStream, Json))!),
                _ => null,
            };
            if (answer is null)
            {
                response.StatusCode = 404;
                return;
            }

            var body = JsonSerializer.SerializeToUtf8Bytes(answer, Json);
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            await response.OutputStream.WriteAsync(body);
        }
        catch (Exception)
        {
            response.StatusCode = 400;
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    private CloneKeyResponse Start(CalcRequest request)
    {
        var id = Guid.NewGuid().ToString("N");
        if (supportedDescriptors is { } supported && !supported.Contains(request.DescriptorId))
            return new CloneKeyResponse(id, 0, "error", 0, 0, AlgoNotSupported, null);

        calculations[id] = new Calculation(Calculate(request.DescriptorId, request.Data ?? []));
        return new CloneKeyResponse(id, 0, "queued", calculations.Values.Count(c => c.Polls == 0), 0, 0, null);
    }

    /// <summary>Each status request moves a calculation one step on: queued → in_progress → done.</summary>
    private CloneKeyResponse? Next(StatusRequest request)
    {
        if (request.RequestId is null || !calculations.TryGetValue(request.RequestId, out var calculation)) return null;
        return Interlocked.Increment(ref calculation.Polls) == 1
            ? new CloneKeyResponse(request.RequestId, 0, "in_progress", 0, 50, 0, null)
            : new CloneKeyResponse(request.RequestId, 0, "done", 0, 100, 0, Convert.ToBase64String(calculation.Output));
    }

    public void Dispose() => listener.Close();

    private sealed class Calculation(byte[] output)
    {
        public byte[] Output { get; } = output;
        public int Polls;
    }

    private sealed record CalcRequest(string? Apikey, uint DescriptorId, byte[]? Data);

    private sealed record StatusRequest(string? Apikey, string? RequestId);

    private sealed record CloneKeyResponse(string RequestId, int Error, string Status, int NumberInQueue, int Progress, int Result, string? OutputData);
}
