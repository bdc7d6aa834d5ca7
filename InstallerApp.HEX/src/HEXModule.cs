/*
 * Gives the hex-finder module one scope name, a lazily built embedded resource provider over this
 * assembly, and wrappers that pass container access, debug output and file paths to the core app
 * under that scope.
 */
using System;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HEX
{
    public class HEXModule
    {
        static EmbeddedResourceProvider? _Providers;

        public const string Scope = "hex-finder";

        /// <summary>
        /// Built on first access and reused afterwards, so every handler returning it shares one
        /// instance.
        /// </summary>
        public static EmbeddedResourceProvider Providers => _Providers ??= new EmbeddedResourceProvider(Assembly);

        public static Assembly Assembly { get => typeof(HEXModule).Assembly; }

        public static IContainer Container { get => BrateVik.Mobile.Core.App.Container; }

        public static void DebugOutput(object value)
        {
            DebugOutput(() => value);
        }

        public static void DebugOutput(Func<object?> value)
        {
            BrateVik.Mobile.Core.App.DebugOutput(() => new
            {
                Scope,
                Value = value()
            });
        }

        public static string GetFilePath(string fileName)
        {
            return BrateVik.Mobile.Core.App.GetFilePath(BrateVik.Mobile.Core.App.GetIOScope(Scope), fileName);
        }
    }
}
