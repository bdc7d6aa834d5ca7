using System;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Registers a handler class under serverScheme://scope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class HandlerAttribute : Attribute
    {
        public HandlerAttribute(string serverScheme, string scope)
        {
            ServerScheme = serverScheme;
            Scope = scope;
        }

        public string ServerScheme { get; }

        public string Scope { get; }
    }

    /// <summary>
    /// Makes a handler method answer a route path for the given request methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string route, params string[] methods)
        {
            Route = route;
            Methods = methods;
        }

        public string Route { get; }

        public string[] Methods { get; }
    }
}
