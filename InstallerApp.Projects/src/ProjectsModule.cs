/*
 * Gathers the projects module's shared entry points: its scope, its assembly, the app container, a
 * resource provider built once on first access, and helpers that tag debug output with the scope
 * and resolve file paths.
 */
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.Projects;

public class ProjectsModule
{
    public const string Scope = ModuleConstants.SCOPE;

    public static Assembly Assembly => typeof(ProjectsModule).Assembly;

    public static IContainer Container => App.Container;

    private static EmbeddedResourceProvider _Providers;

    public static EmbeddedResourceProvider Providers { get => _Providers ??= new(Assembly); }

    public static void DebugOutput(object value) =>
        DebugOutput(() => value);

    public static void DebugOutput(Func<object> value) =>
        App.DebugOutput(() => new { Scope, value = value.Invoke() });

    public static string GetFilePath(string fileName) =>
        App.GetFilePath(App.GetIOScope(Scope), fileName);
}
