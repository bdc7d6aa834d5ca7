/*
 * Holds the brivonor module's shared pieces: its scope name, one embedded-resource provider over
 * its own assembly, and helpers that pass debug output and file paths to App under that scope.
 */
using Autofac;
using BrateVik.Mobile.Core;
using System.Reflection;
using BrateVik.Mobile.Core.Providers;
using System;
 
namespace InstallerApp.BRIVONOR {
    public class BRIVONORModule {
        public const string Scope = "brivonor";
        private static EmbeddedResourceProvider  _Providers;
        public static Assembly Assembly => typeof(BRIVONORModule).Assembly;
        /// <summary>
        /// Set once when the class is first used; the handlers' Providers properties return this
        /// shared instance.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ?? (_Providers = new EmbeddedResourceProvider(Assembly));
        public static IContainer Container => App.Container;

        public static void DebugOutput(object value){
            DebugOutput(() => value);
        }

        public static void DebugOutput(Func< object > value)
        {
            // value() is evaluated only when the outer lambda runs, and its result is tagged with
            // the module scope.
            App.DebugOutput(() => new{ Module = Scope, Content = value() });
        }

        public static string GetFilePath(string fileName){
            return App.GetFilePath(App.GetIOScope(Scope), fileName);
        }


    }
}
