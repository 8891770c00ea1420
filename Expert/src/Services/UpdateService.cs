/*
 * Wraps the Velopack UpdateManager for one update feed. Callers are expected to check for an
 * update, download the returned UpdateInfo, and then apply it, which restarts the application.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Expert.Utils;
using Velopack;

namespace Expert.Services;

public sealed class UpdateService
{
    public const string FeedUrl = "https://updates.example";
    private readonly UpdateManager _manager = new(FeedUrl, null, null);

    public bool IsInstalled => _manager.IsInstalled;
    public string? CurrentVersion => _manager.CurrentVersion?.ToString();

    /// <summary>
    /// A null result means no newer release was found.
    /// </summary>
    public Task<UpdateInfo?> CheckForUpdatesAsync() =>
        _manager.CheckForUpdatesAsync();

    /// <summary>
    /// The download cannot be cancelled. The progress callback receives the values that Velopack
    /// reports.
    /// </summary>
    public Task DownloadAsync(UpdateInfo updateInfo, Action<int> progress) =>
        _manager.DownloadUpdatesAsync(updateInfo, progress, CancellationToken.None);

    public void ApplyAndRestart(UpdateInfo updateInfo) =>
        _manager.ApplyUpdatesAndRestart(updateInfo);
}
