// Stand-in for the Firebase analytics service, which cannot be had here: each event is written as
// a line to the log (standard error).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string scope, string name, IDictionary<string, object> parameters)
        {
            var values = string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"));
            Console.Error.WriteLine($"ANALYTICS [{scope}] {name} {{{values}}}");
        }
    }
}
