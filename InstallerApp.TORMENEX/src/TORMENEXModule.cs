/*
 * Gathers the tormenex scope, resource provider and assembly, and sends container, debug output
 * and file-path lookups through App with that scope.
 */
using Autofac;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Providers;

using System;
using System.Reflection;

namespace InstallerApp.TORMENEX
{
    public class TORMENEXModule
    {
        /// <summary>
        /// _Providers is still null when this initializer runs, so one provider over this assembly
        /// is built and stored in both fields.
        /// </summary>
        public static EmbeddedResourceProvider Providers = _Providers ??= new EmbeddedResourceProvider(TORMENEXModule.Assembly);
		private static EmbeddedResourceProvider _Providers;

        public const string Scope = "tormenex";

        public static Assembly Assembly => typeof(TORMENEXModule).Assembly;

        public static IContainer Container => App.Container;


		public static void DebugOutput(object value) => DebugOutput(() => value);
		/// <summary>
		/// Tags the output with the scope as IO; value() runs only if App invokes this lambda.
		/// </summary>
		public static void DebugOutput(Func<object> value) => App.DebugOutput(() => new { IO = Scope, Value = value() });

		public static string GetFilePath( string fileName)
		{
			return App.GetFilePath(App.GetIOScope(Scope), fileName);
		}
	}
}
