/*
 * Tests how Helper.AuthenticateAsPerExclusion answers for a user guid under each exclusion mode,
 * with the directory taken from a server data file. Mode None answers true without reading the
 * file. Include and Exclude resolve user guids, group members and email addresses into guids
 * through the directory. A group the directory lacks throws. Helper keeps the resolved list for
 * the whole process, so every test starts by clearing it.
 */
using System;
using System.Collections.Generic;
using MArc.ConfigurationService.Base;
using Xunit;

namespace RestoreOwners.Tests
{
    public class ExclusionTests
    {
        private const string Directory =
            "<user guid='g-email' login='e'><email>e@corp.example</email></user>" +
            "<user guid='g-other' login='o'><email>o@corp.example</email></user>" +
            "<group name='Legal'><member guid='g-member' /></group>";

        /// <summary>
        /// Reads the strings in pairs: an entry type name, then its data. For example ("Group",
        /// "Legal") gives one Group entry with data Legal. An odd count makes entries[i + 1] throw
        /// IndexOutOfRangeException, and an unknown type name makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        private static ArchivingExclude Exclude(ExcludeMode mode, params string[] entries)
        {
            var exclude = new ArchivingExclude { Mode = mode, Entries = new List<ExcludeEntry>() };
            for (var i = 0; i < entries.Length; i += 2)
            {
                exclude.Entries.Add(new ExcludeEntry { Type = (ExcludeEntryType)Enum.Parse(typeof(ExcludeEntryType), entries[i]), Data = entries[i + 1] });
            }
            return exclude;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so this clearing runs before every test.
        /// Without it, a list resolved from one test's data file would still answer the next test.
        /// </summary>
        public ExclusionTests()
        {
            TestData.ClearExclusionList();
        }

        [Fact]
        public void ModeNoneLetsEveryoneInWithoutAskingTheDirectory()
        {
            // The file becomes "<server><broken</server>", which cannot be parsed, so any
            // ServerData.Load would throw. The assertion passing shows that mode None never loads
            // the file, even with a Group entry listed.
            TestData.Use("<broken");
            Assert.True(Helper.AuthenticateAsPerExclusion(Exclude(ExcludeMode.None, "Group", "Legal"), "g-other"));
        }

        [Theory]
        [InlineData(ExcludeMode.Include, false)]
        [InlineData(ExcludeMode.Exclude, true)]
        public void ListedUsersGroupMembersAndEmailsAreResolvedForTheMode(ExcludeMode mode, bool listed)
        {
            TestData.Use(Directory);
            var exclude = Exclude(mode, "UserGuid", "G-USER", "Group", "Legal", "Email", "E@corp.example", "Email", "nobody@corp.example");

            // A guid that is listed, directly, through Legal or through an email, gives false
            // under Include and true under Exclude. The unlisted g-other gets the opposite answer.
            Assert.Equal(listed, Helper.AuthenticateAsPerExclusion(exclude, "g-user"));
            Assert.Equal(listed, Helper.AuthenticateAsPerExclusion(exclude, "g-member"));
            Assert.Equal(listed, Helper.AuthenticateAsPerExclusion(exclude, "g-email"));
            Assert.Equal(!listed, Helper.AuthenticateAsPerExclusion(exclude, "g-other"));
        }

        [Fact]
        public void AGroupTheDirectoryLacksFailsTheCallAndIsNotCached()
        {
            TestData.Use(Directory);
            var exclude = Exclude(ExcludeMode.Include, "UserGuid", "g-user", "Group", "Missing");
            // The Group entry "Missing" has no group element, so the directory lookup throws
            // ArgumentException out of the call.
            Assert.Throws<ArgumentException>(() => Helper.AuthenticateAsPerExclusion(exclude, "g-user"));

            // Removing index 1 drops the Group entry and leaves only g-user. Include then answers
            // false, so the list is resolved afresh: the failed call left nothing behind that
            // would be reused.
            exclude.Entries.RemoveAt(1);
            Assert.False(Helper.AuthenticateAsPerExclusion(exclude, "g-user"));
        }
    }
}
