using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RestoreOwners.Tests
{
    /// <summary>
    /// Writes a server data file for the stand-in and points RESTOREOWNERS_SERVER_DATA at it.
    /// </summary>
    public static class TestData
    {
        public static string Use(string body)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<server>" + body + "</server>");
            Environment.SetEnvironmentVariable("RESTOREOWNERS_SERVER_DATA", path);
            return path;
        }

        /// <summary>
        /// Helper keeps the resolved exclusion list for the whole process.
        /// </summary>
        public static void ClearExclusionList()
        {
            typeof(Helper).GetProperty("RestrictedUserList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
