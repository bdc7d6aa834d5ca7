/*
 * Gathers the elmetro module's scope name, embedded resource provider and helpers that tag debug
 * output and place files under that scope, passing the work on to App.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;
using System;
using System.Reflection;

namespace InstallerApp.ElmeTro
{
    public class ElmeTroModule
    {
        public const string Scope = "elmetro";

        static EmbeddedResourceProvider _Providers;

        public static Assembly Assembly => typeof(ElmeTroModule).Assembly;

        public static IContainer Container => App.Container;
        
        /// <summary>
        /// This is a field, not a property, so the initializer runs once at type initialization;
        /// _Providers is still null then, so a provider is created and stored in both.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        public static void DebugOutput(object value)
            => DebugOutput(() => value);

        /// <summary>
        /// value() runs only when App.DebugOutput invokes the wrapping lambda, and its result is
        /// paired with Scope.
        /// </summary>
        public static void DebugOutput(Func<object> value)
            => App.DebugOutput(() => new { Scope, Value = value() });

        public static string GetFilePath(string fileName)
            => App.GetFilePath(App.GetIOScope(Scope), fileName);

    }
}
