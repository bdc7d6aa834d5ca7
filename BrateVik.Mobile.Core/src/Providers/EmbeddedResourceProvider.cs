using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Providers
{
    /// <summary>
    /// Reads the embedded resources of a module's assembly.
    /// </summary>
    public class EmbeddedResourceProvider
    {
        private readonly Assembly assembly;

        public EmbeddedResourceProvider(Assembly assembly)
        {
            this.assembly = assembly;
        }

        /// <summary>
        /// The JSON of the resource whose name ends with the given name; null where there is none.
        /// </summary>
        public JToken GetJson(string name)
        {
            var resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == name || n.EndsWith("." + name));
            if (resourceName == null) return null;
            using var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName));
            return JToken.Parse(reader.ReadToEnd());
        }
    }
}
