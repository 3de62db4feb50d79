/*
 * Drives MainForm through its private members by reflection, with stores, users and owners
 * supplied as server data. One test checks that start-up lists the writable stores, all checked,
 * and that the Clear and All links uncheck and recheck them. The other runs the detect-deleted
 * action and reads Helper.DeletedListFile from the current directory. That file should hold only
 * the owner user names that match no directory login.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RestoreOwners.Tests
{
    public class MainFormTests
    {
        private const string Stores =
            "<store name='Mail A' guid='c45f65eb-153a-4d15-bb5d-f98629a8cc9c' readOnly='false' />" +
            "<store name='Mail B' guid='6e619641-7da6-4fa9-a0ed-10cbc384c358' />" +
            "<store name='Old' guid='4c0a3127-e7f5-4ed3-a7ab-ce6c1b4eb4ac' readOnly='true' />";

        [Fact]
        public void StartListsWritableStoresCheckedAndAllClearToggleThem()
        {
            TestData.Use(Stores);
            using (var form = new MainForm())
            {
                form.Show();
                // Private fields and handlers are found by their exact names, so renaming them in
                // MainForm breaks these lookups at run time, not at compile time.
                var list = TestData.Field<CheckedListBox>(form, "archiveStoresListBox");
                // "Old" is read-only and left out. "Mail B" has no readOnly attribute, and the
                // stub reads that as false, so it is listed.
                Assert.Equal(new object[] { "Mail A", "Mail B" }, list.Items.Cast<object>());
                Assert.Equal(2, list.CheckedItems.Count);

                // The link handlers are called with null sender and null event args, so they must
                // not use either.
                TestData.Call(form, "clearLink_LinkClicked", null, null);
                Assert.Empty(list.CheckedItems);
                TestData.Call(form, "allLink_LinkClicked", null, null);
                Assert.Equal(2, list.CheckedItems.Count);
            }
        }

        /// <summary>
        /// Records that the detection finished, without running the continuation that would open
        /// the file or show a message box.
        /// </summary>
        private class FinishedContext : SynchronizationContext
        {
            /// <summary>
            /// Set by Post and waited on by the test. This marks the point where the background
            /// detection hands its continuation back to the context.
            /// </summary>
            public readonly ManualResetEventSlim Posted = new ManualResetEventSlim();

            /// <summary>
            /// The callback d is dropped here, so the continuation never runs; only its arrival is
            /// recorded.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Set();
            }
        }

        [Fact]
        public void DetectDeletedWritesOnlyTheUsersMissingFromTheDirectory()
        {
            // Owners CORP\alice, bob and CORP\gone meet logins alice and BOB. Only CORP\gone is
            // expected in the output, so a name with a domain part must still match its login, and
            // case must not matter.
            TestData.Use(Stores.Replace("<store name='Mail B' guid='6e619641-7da6-4fa9-a0ed-10cbc384c358' />",
                "<store name='Mail B' guid='6e619641-7da6-4fa9-a0ed-10cbc384c358'><message id='1'>" +
                "<owner userName='CORP\\alice' /><owner userName='bob' /><owner userName='CORP\\gone' /></message></store>") +
                "<user guid='1' login='alice' /><user guid='2' login='BOB' />");
            // A fresh folder under the temp path keeps this run's output file apart from any other
            // file of the same name.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // The current directory and the synchronization context are both shared beyond this
            // test. They are saved here and put back in the finally block, so later tests see
            // neither change even when an assertion fails.
            var previousFolder = Directory.GetCurrentDirectory();
            var previousContext = SynchronizationContext.Current;
            var context = new FinishedContext();
            using (var form = new MainForm())
            {
                try
                {
                    form.Show();
                    Directory.SetCurrentDirectory(folder);
                    // Set after the form is created and shown, so this context is the one current
                    // when the click handler starts.
                    SynchronizationContext.SetSynchronizationContext(context);
                    TestData.Call(form, "detectDeletedButton_Click", null, EventArgs.Empty);
                    // Wait returns false after 30 seconds, which fails the assertion instead of
                    // leaving the test hanging.
                    Assert.True(context.Posted.Wait(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previousContext);
                    Directory.SetCurrentDirectory(previousFolder);
                }
            }
            // The file is read by its full path in the fresh folder, after the current directory
            // has been put back.
            Assert.Equal(new[] { "CORP\\gone" }, File.ReadAllLines(Path.Combine(folder, Helper.DeletedListFile)));
        }
    }
}
