/*
 * Collects the dravolix module's shared pieces: an embedded-resource provider over this assembly,
 * the scope string, and helpers that tag debug output and file paths with that scope.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace InstallerApp.DRAVOLIX
{
    public class DRAVOLIXModule
    {
        static EmbeddedResourceProvider _Providers;
        /// <summary>
        /// During static initialization _Providers is still null, so this always builds a new
        /// provider over this assembly and stores it in both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));
        public const string Scope = "dravolix";
        public static Assembly Assembly { get { return typeof(DRAVOLIXModule).Assembly; } }
        public static IContainer Container { get { return App.Container; } }
        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }
        public static void DebugOutput(Func<object> value)
        {
            // The delegate is only evaluated when App.DebugOutput calls the outer lambda.
            App.DebugOutput(() => new { scope = Scope, value = value() });
        }
        public static string GetFilePath(string fileName)
        {
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }
    }
    public class ModuleConstants
    {
        /// <summary>
        /// Must stay equal to DRAVOLIXModule.Scope; the two constants are kept separately.
        /// </summary>
        public const string SCOPE = "dravolix";
    }
}
