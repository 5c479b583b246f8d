using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using StandIns.Update;
using Xunit;

namespace DORNEVAN.Tests;

/// <summary>Install and cleanup act on the process's current directory, so these tests run alone.</summary>
[CollectionDefinition(nameof(UpdateTests), DisableParallelization = true)]
public sealed class UpdateTestsCollection;

/// <summary>
/// The version check and cleanup at start and the update (download, checksum, install) through the mediator calls of the
/// app, on a ConfigureBussinessLayer host whose update settings point at the update repository stand-in.
/// </summary>
[Collection(nameof(UpdateTests))]
public sealed class UpdateTests : IDisposable
{
    private static readonly VersionInfo CurrentVersion = VersionInfo.FromString("4.5.0.797-698");
    private readonly string root = Directory.CreateTempSubdirectory("updrepo").FullName;
    private readonly string archive;
    private readonly UpdateServer server;
    private readonly IHost host;

    public UpdateTests()
    {
        var repo = Directory.CreateDirectory(Path.Combine(root, "soldato-releases", "files")).Parent!.FullName;
        File.WriteAllText(Path.Combine(repo, "metadata.json"),
            """{"version":"4.6.0.812-720","file":"dornevan-4.6.0.zip","changelog":"Faster flashing","minVersion":"4.0.0","mandatory":false}""");
        archive = Path.Combine(repo, "files", "dornevan-4.6.0.zip");
        using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
        {
            Entry(zip, "DORNEVAN.exe", "new exe"u8.ToArray());
            Entry(zip, "Lib.dll", Random.Shared.GetItems<byte>([1, 2, 3, 4, 5, 6, 7, 8, 9], 64 * 1024));
        }

        server = new UpdateServer(root);
        host = Host(server.BaseAddress.ToString());
    }

    public void Dispose()
    {
        host.Dispose();
        server.Dispose();
        Directory.Delete(root, true);
    }

    private static void Entry(ZipArchive zip, string name, byte[] data)
    {
        using var stream = zip.CreateEntry(name, CompressionLevel.NoCompression).Open();
        stream.Write(data);
    }

    // As DORNEVAN.Presentation.Wpf's App builds its host: settings from configuration, then the business layer.
    private static IHost Host(string? baseAddress) => new HostBuilder()
        .ConfigureAppConfiguration(b => b.AddInMemoryCollection(new Dictionary<string, string?> { ["updatesettings:BaseAddress"] = baseAddress }))
        .ConfigureBussinessLayer(new Version(4, 5, 0, 797), ApplicationBranding.Author)
        .Build();

    private MediatorService Mediator => host.Services.GetRequiredService<MediatorService>();

    [Fact]
    public async Task CheckAtStart_ReportsTheNewerVersionWithItsChangelog()
    {
        var latest = await Mediator.CheckLastestVersionAsync();

        Assert.True(latest.Info.Version > CurrentVersion);
        Assert.Equal(("4.6.0.812-720", "Faster flashing", "dornevan-4.6.0.zip"), (latest.Info.Version.ToString(), latest.Info.ChangeLog, latest.Info.File));
    }

    [Fact]
    public async Task Update_DownloadsWithRisingProgress_VerifiesIt_InstallsKeepingTheOldFiles_AndCleanupRemovesThem()
    {
        var info = (await Mediator.CheckLastestVersionAsync()).Info;
        var progress = new List<uint>();
        using var _ = Mediator.ObserveNotifications<DownloadProgressCommand>(c => { if (!c.SkipData) progress.Add(c.Percentage); });

        Assert.Equal(DownloadStatus.Success, (await Mediator.DownloadUpdateAsync(info)).Status);
        Assert.True(progress.Count > 2);
        Assert.Equal(progress.Order(), progress);
        Assert.Equal(100u, progress[^1]);
        Assert.True((await Mediator.CheckUpdateIntegrityAsync(info)).IsValid);

        var app = Directory.CreateTempSubdirectory("updapp").FullName;
        File.WriteAllText(Path.Combine(app, "DORNEVAN.exe"), "old exe");
        File.WriteAllText(Path.Combine(app, "Lib.dll"), "old dll");
        var current = Environment.CurrentDirectory;
        try
        {
            Environment.CurrentDirectory = app;
            Assert.Equal(InstallUpdateStatus.Success, (await Mediator.InstallUpdateAsync(info)).Status);
            Assert.Equal("new exe", File.ReadAllText(Path.Combine(app, "DORNEVAN.exe")));
            Assert.Equal(64 * 1024, new FileInfo(Path.Combine(app, "Lib.dll")).Length);
            Assert.Equal(("old exe", "old dll"), (File.ReadAllText(Path.Combine(app, "DORNEVAN.exe.old")), File.ReadAllText(Path.Combine(app, "Lib.dll.old"))));

            await Mediator.CleanupUpdateAsync();
            Assert.Equal(["DORNEVAN.exe", "Lib.dll"], Directory.GetFiles(app).Select(Path.GetFileName).Order());
        }
        finally
        {
            Environment.CurrentDirectory = current;
            Directory.Delete(app, true);
        }
    }

    [Fact]
    public async Task CorruptedDownload_FailsTheChecksum()
    {
        var info = (await Mediator.CheckLastestVersionAsync()).Info;
        var bytes = File.ReadAllBytes(archive);
        bytes[^100] ^= 0xFF;
        File.WriteAllBytes(archive, bytes);

        Assert.Equal(DownloadStatus.Success, (await Mediator.DownloadUpdateAsync(info)).Status);
        Assert.False((await Mediator.CheckUpdateIntegrityAsync(info)).IsValid);
    }

    [Fact]
    public async Task UnreachableOrUnsetRepository_GivesFailedAnswers_NotExceptions()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var closed = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();

        foreach (var address in new[] { closed, null })
        {
            using var offline = Host(address);
            var mediator = offline.Services.GetRequiredService<MediatorService>();

            var latest = await mediator.CheckLastestVersionAsync();
            Assert.False(latest.Info.Version > CurrentVersion);
            Assert.Equal(DownloadStatus.HttpError, (await mediator.DownloadUpdateAsync(new UpdateInfo { File = "dornevan-4.6.0.zip" })).Status);
        }
    }
}
