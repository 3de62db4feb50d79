// Stand-in for the archive's server side, which can't be had: every stub reads and writes one XML
// file, server.xml beside the program, or the file that RESTOREOWNERS_SERVER_DATA points at.
using System;
using System.Xml.Linq;

namespace Store.Core
{
    internal static class ServerData
    {
        public const string Variable = "RESTOREOWNERS_SERVER_DATA";

        /// <summary>
        /// A relative path in the variable is taken from the program's folder, never from the
        /// current directory.
        /// </summary>
        public static string FilePath
        {
            get
            {
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    Environment.GetEnvironmentVariable(Variable) ?? "server.xml");
            }
        }

        /// <summary>
        /// Throws when the file is missing or broken.
        /// </summary>
        public static XElement Load()
        {
            return XDocument.Load(FilePath).Root;
        }

        public static void Save(XElement root)
        {
            root.Document.Save(FilePath);
        }

        public static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
