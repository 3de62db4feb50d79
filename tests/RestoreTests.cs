/*
 * Runs MainForm's restore handlers directly on the test thread against a server data file with
 * four users, an Include exclusion and two stores. The tests check which owners are added and
 * saved, and the per-store counts in the worker's result. They also check that a processed count
 * above the store total leaves the progress bar at that count without another window appearing.
 * Finally, a cancel requested before the run should end it cancelled with the file unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace RestoreOwners.Tests
{
    public class RestoreTests
    {
        /// <summary>
        /// Message 1 already has owner a and addresses a (From), b (To), c (Cc) and an address that
        /// matches no user. Message 2 has a (Sender), b (Bcc), c (From) and d (To). d4 is the
        /// Include entry, so d is expected never to be added.
        /// </summary>
        private const string Data =
            "<user guid='a1' name='CORP\\a' login='a'><email>a@corp.example</email></user>" +
            "<user guid='b2' name='CORP\\b' login='b'><email>b@corp.example</email></user>" +
            "<user guid='c3' name='CORP\\c' login='c'><email>c@corp.example</email></user>" +
            "<user guid='d4' name='CORP\\d' login='d'><email>d@corp.example</email></user>" +
            "<exclude mode='Include'><entry type='UserGuid'>d4</entry></exclude>" +
            "<store name='One' guid='c45f65eb-153a-4d15-bb5d-f98629a8cc9c'><message id='1' sent='2024-01-01T00:00:00'>" +
            "<address type='From' email='a@corp.example' /><address type='To' email='b@corp.example' />" +
            "<address type='Cc' email='c@corp.example' /><address type='To' email='nobody@other.example' />" +
            "<owner name='a1' userName='CORP\\a' type='From' primary='true' /></message></store>" +
            "<store name='Two' guid='6e619641-7da6-4fa9-a0ed-10cbc384c358'><message id='2' sent='2024-01-02T00:00:00'>" +
            "<address type='Sender' email='a@corp.example' /><address type='Bcc' email='b@corp.example' />" +
            "<address type='From' email='c@corp.example' /><address type='To' email='d@corp.example' /></message></store>";

        /// <summary>
        /// The cached exclusion list is cleared first because each test writes a new data file.
        /// Helper.Databases is passed as the work argument. The args are returned because DoWork
        /// reports back only through Result and Cancel.
        /// </summary>
        private static DoWorkEventArgs Run(BackgroundWorker worker)
        {
            TestData.ClearExclusionList();
            using (var form = new MainForm())
            {
                form.Show();
                var args = new DoWorkEventArgs(Helper.Databases);
                TestData.Call(form, "restoringWorker_DoWork", worker, args);
                return args;
            }
        }

        /// <summary>
        /// Formats each owner of the one message with that id as "userName type primary", in
        /// document order. It reloads the file, so it sees only what was saved. Single throws if
        /// the id is missing or repeated.
        /// </summary>
        private static string[] Owners(string file, string messageId)
        {
            return XDocument.Load(file).Descendants("message").Single(m => (string)m.Attribute("id") == messageId)
                .Elements("owner").Select(o => o.Attribute("userName").Value + " " + o.Attribute("type").Value + " " + o.Attribute("primary").Value).ToArray();
        }

        [Fact]
        public void RestoreAddsMissingOwnersOncePerStoreAndSavesThem()
        {
            var file = TestData.Use(Data);
            // WorkerReportsProgress is set because BackgroundWorker.ReportProgress throws
            // InvalidOperationException without it.
            var args = Run(new BackgroundWorker { WorkerReportsProgress = true });

            // One: b and c are added to message 1 while a already exists and the unknown address
            // is skipped, giving 2. Two: a, b and c are added and d is left out, giving 3.
            Assert.Equal(new Dictionary<string, int> { { "One", 2 }, { "Two", 3 } }, args.Result);
            // Primary comes out true for the From and To roles and false for Cc, Sender and Bcc.
            Assert.Equal(new[] { "CORP\\a From true", "CORP\\b To true", "CORP\\c Cc false" }, Owners(file, "1"));
            Assert.Equal(new[] { "CORP\\a Sender false", "CORP\\b Bcc false", "CORP\\c From true" }, Owners(file, "2"));
        }

        [Fact]
        public void MoreEmailsProcessedThanTheStoreTotalFillTheBarWithoutAnErrorBox()
        {
            TestData.Use(Data);
            using (var form = new MainForm())
            using (var boxCloser = new Timer { Interval = 500 })
            {
                form.Show();
                var boxes = 0;
                // This WinForms timer ticks only while a message loop runs. Each tick closes every
                // open form other than the main one and counts it.
                boxCloser.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != form).ToList().ForEach(f => { boxes++; f.Close(); });
                boxCloser.Start();
                // The processed count of 1200 is above the total of 1000.
                var progress = new Progress { MaxArchiveStores = 1, CurrentArchiveStoreName = "One", CurrentTotalEmails = 1000, CurrentProcessedEmails = 1200 };
                TestData.Call(form, "restoringWorker_ProgressChanged", null, new ProgressChangedEventArgs(0, progress));

                Assert.Equal(0, boxes);
                // ProgressBar.Value throws ArgumentOutOfRangeException above Maximum, so reading
                // 1200 here means the handler raised the maximum to at least 1200.
                Assert.Equal(1200, TestData.Field<ProgressBar>(form, "archiveProgress").Value);
            }
        }

        [Fact]
        public void StopBeforeTheFirstBatchEndsCancelledWithNothingWritten()
        {
            var file = TestData.Use(Data);
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // CancelAsync only sets CancellationPending, and it throws InvalidOperationException
            // unless WorkerSupportsCancellation is true. The request is therefore already pending
            // when DoWork starts.
            worker.CancelAsync();
            var args = Run(worker);

            Assert.True(args.Cancel);
            Assert.Null(args.Result);
            // Message 1 still has only its single pre-existing owner, so nothing from the
            // cancelled run was saved.
            Assert.Single(Owners(file, "1"));
        }
    }
}
