/*
 * Service contracts: one exposes the application version, branding and name; the other applies a
 * delegate's edits to an options object asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Common;

using Microsoft.Extensions.Options;

namespace DORNEVAN.Bussiness.Common;

public interface IEnvironmentService
{
    VersionInfo Version { get; }
    ApplicationBranding Branding { get; }
    string ApplicationName { get; }
}

public interface ISettingsInteropService
{
    Task UpdateAsync<T>(IOptions<T> options, Action<T> bulkUpdate, CancellationToken cancellationToken) where T : class, new();
}
