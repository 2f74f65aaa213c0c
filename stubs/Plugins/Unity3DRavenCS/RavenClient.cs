// Stand-in for the crash reporter client of the Unity3DRavenCS plug-in: it writes each captured report to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity3DRavenCS
{
    public class RavenClient
    {
        public void CaptureException(string message, string stackTrace, Dictionary<string, string> tags)
        {
            var tagText = tags == null ? string.Empty : string.Join(" ", tags.Select(t => t.Key + "=" + t.Value).ToArray());
            Console.Error.WriteLine("crash report: {0} [{1}]\n{2}", message, tagText, stackTrace);
        }
    }
}
