/*
 * Common base of route handlers: each supplies its scope and resource provider, and its scheme
 * comes from its Handler attribute.
 */
using System.Reflection;
using BrateVik.Mobile.Core.Providers;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class HandlerBase
    {
        public abstract string Scope { get; }

        public abstract EmbeddedResourceProvider Providers { get; }

        public HandlerAttribute Descriptor => GetType().GetCustomAttribute<HandlerAttribute>();

        public string ServiceName => Descriptor.ServerScheme;
    }
}
