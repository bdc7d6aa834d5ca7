/*
 * Exposes the module's shared statics: its assembly, the app container, one embedded-resource
 * provider built from that assembly, and debug output and file paths tagged with the "fhh" scope.
 */
using System;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.FHH
{
    public class FHHModule
    {
        public const string Scope = ModuleConstants.SCOPE;

        public static Assembly Assembly { get; } = typeof(FHHModule).Assembly;
        public static IContainer Container => App.Container;
        private static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// Static initializers run in source order, so Assembly is already set when this line uses
        /// it; moving this line above Assembly would pass null.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));
        public static void DebugOutput(object value) => DebugOutput(() => value);
        public static void DebugOutput(Func<object> value) => App.DebugOutput(
            () => new { module = Scope, value = value() });
        public static string GetFilePath(string fileName) => App.GetFilePath(App.GetIOScope(Scope), fileName);
    }

    public class ModuleConstants
    {
        public const string SCOPE = "fhh";
    }
}
