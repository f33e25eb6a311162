// Stand-in for the share plug-in (SocialConnector): the device's share sheet is not here, so the
// text, the link and the image's path and size are printed on standard output.
using System;
using System.IO;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl)
        {
            Console.WriteLine("Share: " + text + " | " + url + " | " + textureUrl + " (" + new FileInfo(textureUrl).Length + " bytes)");
        }
    }
}
