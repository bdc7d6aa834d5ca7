using System;
using System.Reflection;
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HHW
{
    /// <summary>
    /// HH module shared functions and constants.
    /// </summary>
    public class HHWModule
    {
        /// <summary>
        /// Created on first access to Providers and reused afterwards; the lazy check is not
        /// locked, so two threads racing on first access may each build one.
        /// </summary>
        private static EmbeddedResourceProvider _Providers;

        /// <summary>
        /// Gets the scope/name of the HH module.
        /// This is what is used to grab the appropriate files and started API's.
        /// </summary>
        public const string Scope = ModuleConstants.SCOPE;
        /// <summary>
        /// Gets the .net <see cref="Assembly"/> container object that is used to get
        /// embedded stream resources.
        /// </summary>
        public static Assembly Assembly => typeof(HHWModule).Assembly;
        /// <summary>
        /// Gets the <see cref="IContainer"/> that allows for resolving instantiated global objects.
        /// </summary>
        public static IContainer Container => App.Container;
        /// <summary>
        /// Gets the <see cref="EmbeddedResourceProvider"/> that allows to get assets and other filesystem resources
        /// from the local filesystem and embedded .net resource.
        /// </summary>
        public static EmbeddedResourceProvider Providers
            => _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));

        /// <summary>
        /// Sends a message to the console/end-user if the application is in debug mode.
        /// </summary>
        /// <param name="value">The value that should be shown to the end user.</param>
        public static void DebugOutput(object value)
            => DebugOutput(() => value);
        /// <summary>
        /// Sends a message to the console/end-user if the application is in debug mode.
        /// </summary>
        /// <param name="value">The value to show to the end-user.</param>
        public static void DebugOutput(Func<object> value)
            => App.DebugOutput(() => new { Scope = Scope, Value = value() });
        /// <summary>
        /// Gets the full file path for the given local file name.
        /// </summary>
        /// <param name="fileName">The name of the file that you are getting the filepath for.</param>
        /// <returns>The full file path of that local file.</returns>
        public static string GetFilePath(string fileName)
            => App.GetFilePath(App.GetIOScope(Scope), fileName);
    }

    /// <summary>
    /// Kept apart from HHWModule so the scope string is one constant that Scope and any other user
    /// can share.
    /// </summary>
    public class ModuleConstants
    {
        /// <summary>
        /// Also serves as the second argument of every Handler attribute in this module and as the
        /// IO scope for local files, so changing it moves both routing and stored data.
        /// </summary>
        public const string SCOPE = "hhw";
    }
}
