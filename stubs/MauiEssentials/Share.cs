// Stand-in for .NET MAUI Essentials' Share, which needs a phone's share sheet: it prints the files
// it is asked to share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareMultipleFilesRequest
    {
        public ShareMultipleFilesRequest(IEnumerable<ShareFile> files)
        {
            Files = new List<ShareFile>(files);
        }

        public List<ShareFile> Files { get; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            foreach (var file in request.Files)
            {
                if (!File.Exists(file.FullPath)) throw new FileNotFoundException("Cannot share a missing file", file.FullPath);
                // Prints a line where MAUI's Share would open the phone's share sheet.
                Console.WriteLine($"SHARE {file.FullPath} ({new FileInfo(file.FullPath).Length} bytes)");
            }
            return Task.CompletedTask;
        }
    }
}
