// Stand-in for the Android API (Mono.Android): contexts, intents and resources. Resource values
// are read from the app's Resources/values/*.xml beside the app, by the names of the ids in its
// Resource class; the device's folder is ANDROID_DEVICE_DIR (files/, databases/).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
    public abstract class Context
    {
        private Res.Resources resources;

        public Res.Resources Resources => resources ??= new Res.Resources(GetType().Assembly);

        public string GetString(int resId) => Resources.GetString(resId);

        public Java.IO.File FilesDir => new Java.IO.File(DeviceDirectory("files"));

        public Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(DeviceDirectory("databases"), name));

        private static string DeviceDirectory(string name)
        {
            var path = Path.Combine(Path.GetFullPath(Environment.GetEnvironmentVariable("ANDROID_DEVICE_DIR") ?? "device"), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        /// <summary>
        /// The action argument is dropped and this Intent has no Action property, whereas an
        /// Android intent keeps its action.
        /// </summary>
        public Intent(string action, Net.Uri uri = null)
        {
            Data = uri;
        }

        public Net.Uri Data { get; }

        public string DataString => Data?.ToString();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        private readonly System.Reflection.Assembly assembly;

        public Resources(System.Reflection.Assembly assembly)
        {
            this.assembly = assembly;
        }

        public string GetString(int id) => GetValue("String", "string", id);

        public bool GetBoolean(int id) => bool.Parse(GetValue("Boolean", "bool", id));

        /// <summary>
        /// The id's name in the app's Resource class, and its value in Resources/values/*.xml.
        /// </summary>
        private string GetValue(string idClass, string element, int id)
        {
            var ids = assembly.GetTypes().First(t => t.Name == idClass && t.DeclaringType?.Name == "Resource");
            // A missing id or name throws a plain Exception here, where Android throws
            // Resources.NotFoundException.
            var name = ids.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name
                ?? throw new Exception($"No {element} resource with id {id}");
            var values = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
            return Directory.GetFiles(values, "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements(element))
                .FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value
                ?? throw new Exception($"No {element} resource named {name}");
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        FullSensor = 10
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        FontScale = 1073741824,
        ScreenSize = 1024
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly System.Uri uri;

        private Uri(System.Uri uri)
        {
            this.uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString, UriKind.RelativeOrAbsolute));

        public string Authority => uri.IsAbsoluteUri ? uri.Authority : null;

        public override string ToString() => uri.OriginalString;
    }
}
