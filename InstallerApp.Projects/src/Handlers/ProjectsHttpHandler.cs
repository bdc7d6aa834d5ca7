/*
 * Exposes the legacy-data migration steps as named routes, each answering get and post. Every
 * route goes through an ILegacyDataProvider resolved from the app container on each access, so the
 * handler keeps no state of its own. get-legacy-data writes a JSON backup whose name derives from
 * the migrated database file, and share-legacy-db attaches that backup when it exists. The share
 * and report routes hand their work to the main thread and wait for it to finish.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Http;
using BrateVik.Mobile.Core.Models;
using BrateVik.Mobile.Core.Providers;
using InstallerApp.Projects.Legacy;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Newtonsoft.Json.Linq;

namespace InstallerApp.Projects.Handlers;

[Handler("http", ProjectsModule.Scope)]
public class ProjectsHttpHandler : HttptHandler
{
    public override EmbeddedResourceProvider Providers => ProjectsModule.Providers;

    public override string Scope => ProjectsModule.Scope;

    ILegacyDataProvider LegacyDataProvider => App.Container.Resolve<ILegacyDataProvider>();

    /// <summary>
    /// Example: a MigratedDbFileName of "x.db" gives the backup name "x.db.json".
    /// </summary>
    string LegacyClientsBackupFileName => LegacyDataProvider.MigratedDbFileName + ".json";

    [Route("is-migration-required", "get", "post")]
    public async Task<JToken> IsMigrationRequired(HttpRequestDataModel request)
    {
        return await LegacyDataProvider.IsMigrationRequired();
    }

    [Route("migration-did-complete", "get", "post")]
    public async Task<JToken> MigrationDidComplete(HttpRequestDataModel request)
    {
        await LegacyDataProvider.MigrationDidComplete();
        return true;
    }

    [Route("get-legacy-data", "get", "post")]
    public async Task<JToken> GetlegacyData(HttpRequestDataModel request)
    {
        // A null result becomes an empty array, so callers always receive a JSON array.
        var clients = await LegacyDataProvider.GetClients() ?? Array.Empty<Models.Client>();
        var data = JToken.FromObject(clients, App.CamelCaseJsonSerializer);

        try
        {
            // The backup write runs in the background and is not awaited; the catch covers only
            // starting the task, so errors from the write itself stay inside the discarded task.
            _ = Task.Factory.StartNew(() =>
            {
                File.WriteAllText(LegacyClientsBackupFileName, data.ToString(Newtonsoft.Json.Formatting.Indented), System.Text.Encoding.UTF8);
            });
        }
#pragma warning disable CA1031 // Do not catch general exception types
        catch { }
#pragma warning restore CA1031 // Do not catch general exception types

        return data;
    }

    [Route("share-legacy-db", "get", "post")]
    public async Task<JToken> ShareLegacyData(HttpRequestDataModel request)
    {
        var files = new List<ShareFile>()
        {
            new ShareFile(LegacyDataProvider.DbFileName),
            new ShareFile(LegacyDataProvider.MigratedDbFileName),
        };

        if (File.Exists(LegacyClientsBackupFileName))
        {
            files.Add(new ShareFile(LegacyClientsBackupFileName));
        }

        // Sharing has to be started on the main thread; the completion source carries its success
        // or exception back, so this call finishes only when the share request does, and the await
        // rethrows any failure.
        var tsc = new TaskCompletionSource<bool>();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            try
            {
                await Share.RequestAsync(new ShareMultipleFilesRequest(files));
                tsc.SetResult(true);
            }
            catch (Exception ex)
            {
                tsc.SetException(ex);
            }
        });

        await tsc.Task;
        return true;
    }

    [Route("report-migration-error", "get", "post")]
    public async Task<JToken> ReportMigrationError(HttpRequestDataModel request)
    {
        var tsc = new TaskCompletionSource<bool>();

        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                LegacyDataProvider.ReportIssue();
                tsc.SetResult(true);
            }
            catch (Exception ex)
            {
                tsc.SetException(ex);
            }
        });

        await tsc.Task;
        return true;
    }
}
