/*
 * Registers the projects scope's analytics handler, reusing FirebaseEventHandler behaviour with
 * this module's scope and embedded resources.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.Projects.Handlers;

[Handler("analytics", ProjectsModule.Scope)]
public class ProjectsFirebaseEventHandler : FirebaseEventHandler
{
    public override string Scope => ProjectsModule.Scope;

    public override EmbeddedResourceProvider Providers => ProjectsModule.Providers;
}
