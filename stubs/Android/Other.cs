// Stand-in for the Android API (Mono.Android): bundles, runtime types, files and the web view,
// which prints what it loads and evaluates.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// The app's resource ids are final here; there are no library ids to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Android.Webkit
{
    public class WebView
    {
        public WebView(Content.Context context)
        {
        }

        internal Dictionary<string, object> JavascriptInterfaces { get; } = new Dictionary<string, object>();

        public void AddJavascriptInterface(object obj, string interfaceName) => JavascriptInterfaces[interfaceName] = obj;

        public void LoadUrl(string url) => Console.WriteLine($"WEBVIEW load {url}");

        public void EvaluateJavascript(string script, object resultCallback) => Console.WriteLine($"WEBVIEW js {script}");
    }
}
