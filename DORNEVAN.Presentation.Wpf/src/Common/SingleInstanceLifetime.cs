/*
 * Host lifetime that logs startup and shutdown of the generic host and ties process exit to a host
 * stop. The host calls WaitForStartAsync before starting; it hooks the ApplicationStarted and
 * ApplicationStopping tokens and the ProcessExit event, then returns at once so startup is not
 * delayed. Dispose undoes all three hooks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common.Logging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Presentation.Wpf.Common;

internal class SingleInstanceLifetime : IHostLifetime, IDisposable
{
    private readonly IHostEnvironment environment;
    private readonly IHostApplicationLifetime applicationLifetime;
    private readonly ILogger logger;
    private CancellationTokenRegistration applicationStartedRegistration;
    private CancellationTokenRegistration applicationStoppingRegistration;

    public SingleInstanceLifetime(IHostEnvironment environment, IHostApplicationLifetime applicationLifetime, ILoggerFactory loggerFactory)
    {
        this.environment = environment ?? throw new ArgumentNullException(nameof(environment));
        this.applicationLifetime = applicationLifetime ?? throw new ArgumentNullException(nameof(applicationLifetime));
        this.logger = loggerFactory.CreateLogger("AF.Presentation.Wpf.Lifetime");
    }

    public Task WaitForStartAsync(CancellationToken cancellationToken)
    {
        // The instance is passed as callback state rather than captured, and each callback casts
        // it back before calling its handler.
        this.applicationStartedRegistration = this.applicationLifetime.ApplicationStarted.Register(state =>
        {
            (state as SingleInstanceLifetime)?.OnApplicationStarted();
        }, this);
        this.applicationStoppingRegistration = this.applicationLifetime.ApplicationStopping.Register(state =>
        {
            (state as SingleInstanceLifetime)?.OnApplicationStopping();
        }, this);

        // ProcessExit is a static event, so this subscription holds the instance until Dispose
        // removes it.
        AppDomain.CurrentDomain.ProcessExit += this.OnProcessExit;

        return Task.CompletedTask;
    }

    private void OnApplicationStarted()
    {
        this.logger.ZeroLogInformation("Hosting environment: {0}", environment.EnvironmentName);
        this.logger.ZeroLogInformation("Content root path: {0}", environment.ContentRootPath);
    }

    private void OnApplicationStopping()
    {
        this.logger.ZeroLogInformation("Application is shutting down...");
    }

    private void OnProcessExit(object? sender, EventArgs e)
    {
        this.applicationLifetime.StopApplication();

        // .NET Win never sets exit code to zero.
        // But it is desireable for Windows - the only platform where this
        // lifetime is active.
        Environment.ExitCode = 0;
    }


    /// <summary>
    /// Completes immediately because this lifetime does no work of its own during host stop.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        AppDomain.CurrentDomain.ProcessExit -= this.OnProcessExit;

        // Disposing a default registration does nothing, so Dispose is harmless even if
        // WaitForStartAsync never ran.
        this.applicationStartedRegistration.Dispose();
        this.applicationStoppingRegistration.Dispose();
    }
}
