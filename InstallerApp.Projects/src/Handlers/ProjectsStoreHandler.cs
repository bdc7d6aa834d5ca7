/*
 * Marks store keys that start with "client-" as JSON-file storage for the projects scope; any
 * other key, including null, falls back to the base StoreHandler rule.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.Projects.Handlers;

[Handler("store", ProjectsModule.Scope)]
public class ProjectsStoreHandler : StoreHandler
{
    static readonly string ProjectsStoreKeyPrefix = "client-";

    public override string Scope => ProjectsModule.Scope;

    public override EmbeddedResourceProvider Providers => ProjectsModule.Providers;

    public override bool IsJsonFileStorageKey(string? key)
    {
        if(key?.StartsWith(ProjectsStoreKeyPrefix) == true)
        {
            return true;
        }

        return base.IsJsonFileStorageKey(key);
    }
}
