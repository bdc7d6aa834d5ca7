/*
 * Holds the renvivex module's shared state: its scope name, its assembly, and one
 * embedded-resource provider that every handler returns. Debug output and file paths go through
 * App, tagged or scoped with the module scope.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace InstallerApp.RENVIVEX
{
    public class RENVIVEXModule
    {
        private static EmbeddedResourceProvider _Providers;

        public const string Scope = ModuleConstants.SCOPE;

        public static Assembly Assembly => typeof(RENVIVEXModule).Assembly;
        public static IContainer Container => App.Container;
        public static void DebugOutput(object value)
        {
            RENVIVEXModule.DebugOutput(() => value);
        }
        public static void DebugOutput(Func<object> value)
        {
            // value() runs inside the lambda, so it is evaluated only when App.DebugOutput invokes
            // it.
            App.DebugOutput(() => new { Scope, Value = value() });
        }
        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }

        public static EmbeddedResourceProvider Providers = _Providers ??= new EmbeddedResourceProvider(Assembly);
    }

    public class ModuleConstants
    {
        public const string SCOPE = "renvivex";
    }
}
