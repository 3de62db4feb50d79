/*
 * A Windows Forms tool that lists the archive stores that are not read-only and lets the user tick
 * some of them. A background worker pages through every archived message of each ticked store. It
 * matches each address to a directory user and adds that user as an owner when they are not one
 * already and pass the journal exclusion check. Load stores the authenticated principal in Helper,
 * and each background thread copies it onto itself before calling services. Progress snapshots go
 * from DoWork to ProgressChanged, and a per-store count goes to RunWorkerCompleted. A second
 * button lists retrieval-service users whose login names no longer resolve.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using MArc.ConfigurationService.Base;
using MArc.Ada.Services;
using MArc.Ada.Security;
using MArc.ConfigurationService;
using Store.Core;
using Store.Dal;
using Store.Dal.Elements.Email;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using Store.Dal.Elements;
using MArc.WCF.Base;

namespace RestoreOwners
{
    public class MainForm : Form
    {
        private IContainer components;
        private Label label6;
        private Button startRestoringButton;
        private GroupBox ProgressGroupBox;
        private Label archiveProcess;
        private ProgressBar archiveProgress;
        private Label archiveLabel;
        private ProgressBar totalProgress;
        private Label totalLabel;
        private LinkLabel clearLink;
        private LinkLabel allLink;
        private Label label1;
        private CheckedListBox archiveStoresListBox;
        private Label label7;
        private Button detectDeletedButton;
        /// <summary>
        /// Reports progress and supports cancellation, as set in InitializeComponent;
        /// ReportProgress and CancelAsync depend on those two flags.
        /// </summary>
        private BackgroundWorker restoringWorker;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The designed size becomes the smallest size the window can be shrunk to.
            MinimumSize = Size;

            try
            {
                Helper.Log("Application Starting");

                //Get the session for current user
                Helper.CurrentUserPrincipal = AdaAuthentication.CreateInstance().Authenticate();
                // The detection task and the restoring worker both assign this same principal to
                // their own threads before calling services.
                System.Threading.Thread.CurrentPrincipal = Helper.CurrentUserPrincipal;

                using (var csClient = new CSClient())
                {
                    Helper.Databases = csClient.Store.Databases;
                }

                // Only stores whose ReadOnly is false are listed, each checked by default; the
                // item text is DatabaseName, which GetSelectedArchiveStores later maps back to a
                // Database.
                foreach (var db in Helper.Databases)
                {
                    if (!db.ReadOnly)
                    {
                        archiveStoresListBox.Items.Add(db.DatabaseName, true);
                    }
                }

                Helper.Log("Application Loaded");
            }
            catch (Exception ex)
            {
                Helper.ShowError(ex);
                // A failure anywhere in startup, including authentication, shows the error and
                // then ends the application.
                Application.Exit();
                return;
            }
        }        

        private void allLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same loop as the Clear link, with true in place of false.
            for (var i = 0; i < archiveStoresListBox.Items.Count; i++)
            {
                archiveStoresListBox.SetItemChecked(i, true);
            }
        }

        private void clearLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            for (var i = 0; i < archiveStoresListBox.Items.Count; i++)
            {
                archiveStoresListBox.SetItemChecked(i, false);
            }
        }

        private void detectDeletedButton_Click(object sender, EventArgs e)
        {
            // The list is written with AppendAllText below, so without this delete a new run would
            // add its names to an old file.
            if (File.Exists(Helper.DeletedListFile))
            {
                File.Delete(Helper.DeletedListFile);
            }
            WhileProcessingControls(false);
            detectDeletedButton.Text = "Detecting...";

            Helper.Log("Detecting deleted users. Checking the following users:");

            // The task runs off the UI thread; the continuation's scheduler is taken here on the
            // UI thread, so it may touch controls.
            Task.Factory.StartNew<bool>(() =>
            {
                System.Threading.Thread.CurrentPrincipal = Helper.CurrentUserPrincipal;

                User[] users = null;
                using (var client = new WCFClient<IEmailMessageRetrieval>(MArc.WCF.Base.Authentication.Session))
                {
                    // The user list comes from the retrieval service as a whole, so it is not
                    // limited to the ticked stores.
                    users = client.Client.GetAllUsers(null);
                }

                var retVal = false;
                var loginName = string.Empty;

                using (AdaCallContext.Enter(false))
                {
                    var adaInfo = AdaInformation.CreateInstance();
                    AdaIdentity user = null;
                    string[] str;

                    foreach (var u in users)
                    {
                        Helper.Log("  " + u.DisplayName);

                        str = u.DisplayName.Split('\\');
                        if (str.Length > 1)
                            loginName = str[1];
                        else
                            loginName = u.DisplayName;

                        user = adaInfo.GetAccountByLoginName(loginName);

                        // A missing account sets the result to true and appends the display name
                        // as one line of the list file.
                        if (user == null)
                        {
                            retVal = true;
                            File.AppendAllText(Helper.DeletedListFile, u.DisplayName + Environment.NewLine);
                        }
                    }

                }

                return retVal;
            }).ContinueWith((task) =>
            {
                detectDeletedButton.Text = "Detect Deleted";
                WhileProcessingControls(true);

                // A faulted task also counts as completed, so in effect this branch runs only when
                // the task did not fault.
                if (task.IsCompleted && !task.IsFaulted)
                {
                    if (task.Result)
                    {
                        // Opens the list file with whatever program the system associates with it.
                        Process.Start(Helper.DeletedListFile);
                    }
                    else
                    {
                        Helper.ShowInfo("No deleted users found.");
                    }
                }
                else if (task.Exception != null)
                {
                    // A fault arrives wrapped in an AggregateException, so its first inner
                    // exception is shown when there is one.
                    Exception ex = task.Exception;
                    if (ex.InnerException != null)
                        ex = ex.InnerException;

                    Helper.ShowError(ex);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        private Database[] GetSelectedArchiveStores()
        {
            var selectedDb = new List<Database>();
            foreach (var item in archiveStoresListBox.CheckedItems)
            {
                // Matches the checked item text to a database by case-insensitive name; a name
                // with no match is skipped.
                var db = Helper.Databases.FirstOrDefault(d => d.DatabaseName.Equals(item.ToString(), StringComparison.InvariantCultureIgnoreCase));
                if (db != null)
                    selectedDb.Add(db);
            }

            return selectedDb.ToArray();
        }

        /// <summary>
        /// Disables or enables every control that could start or change a job, so only one job runs
        /// at a time.
        /// </summary>
        private void WhileProcessingControls(bool enable)
        {
            allLink.Enabled = enable;
            clearLink.Enabled = enable;
            archiveStoresListBox.Enabled = enable;
            startRestoringButton.Enabled = enable;
            detectDeletedButton.Enabled = enable;
        }

        private void startRestoringButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The button text doubles as state: "Start…" starts, "Stop" cancels, and
                // "Stopping..." matches neither, so clicks do nothing until RunWorkerCompleted
                // resets it.
                if (startRestoringButton.Text.StartsWith("Start"))
                {
                    var databases = GetSelectedArchiveStores();

                    if (databases.Length == 0)
                    {
                        Helper.ShowWarning("You need to select at least one Archive Store");
                    }
                    else
                    {
                        WhileProcessingControls(false);
                        restoringWorker.RunWorkerAsync(databases);
                        startRestoringButton.Text = "Stop";
                        // WhileProcessingControls has just disabled this button, so it is
                        // re-enabled to serve as Stop.
                        startRestoringButton.Enabled = true;

                        Helper.Log("Start Restoring Owners");
                    }
                }
                else if (startRestoringButton.Text.Equals("Stop", StringComparison.InvariantCultureIgnoreCase))
                {
                    // CancelAsync only raises CancellationPending; DoWork checks it after each
                    // batch fetch, so stopping waits for the current fetch to return.
                    restoringWorker.CancelAsync();
                    startRestoringButton.Text = "Stopping...";
                }
            }
            catch (Exception ex)
            {
                Helper.ShowError(ex);
            }
        }

        private void restoringWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var AS = e.Argument as Database[];
            var worker = sender as BackgroundWorker;

            // One Progress instance is updated here and a copy of it is passed with every report,
            // so the UI reads the values as they were when the report was made.
            var progress = new Progress
            {
                MaxArchiveStores = AS.Length,
                ProcessedArchiveStores = 0
            };

            var adaInfo = AdaInformation.CreateInstance();
            var adaAuth = AdaAuthentication.CreateInstance();

            System.Threading.Thread.CurrentPrincipal = Helper.CurrentUserPrincipal;

            var archivedEmail = new List<ArchivedEmail>();
            var adaTokens = new[] { adaAuth.ViewAllEmailsToken };
            var dalEmailFactory = DalEmailFactory.CreateInstance();
            // Each selected store starts at zero, so stores where nothing was restored still
            // appear in the summary; store names are keys and must differ.
            var result = new Dictionary<string, int>();

            foreach (var db in AS)
            {
                result.Add(db.DatabaseName, 0);
            }

            //Get the journal archiving exclusions from CS service
            ArchivingExclude journalExclude;
            using (var csClient = new CSClient())
            {
                // The exclusions are read once and reused for every message in every store.
                journalExclude = csClient.Archiving.JournalArchiving.FullArchiving.Exclude;
            }

            for (var i = 0; i < AS.Length; i++)
            {
                var database = AS[i];
                var archiveStoreGuid = new Guid(database.Guid);
                // A fresh cookie for each store; the service advances it by ref so each call
                // returns the next page of up to 1000 messages.
                var cookie = new Cookie();

                progress.CurrentArchiveStoreName = database.DatabaseName;
                progress.CurrentTotalEmails = 0;
                progress.CurrentProcessedEmails = 0;

                // Reset values are reported before the total is counted, so the bar shows the new
                // store at zero.
                worker.ReportProgress(0, progress.Clone());

                var dal = dalEmailFactory.CreateConnection(archiveStoreGuid.ToString(), DataStoreOperation.Local);
                progress.CurrentTotalEmails = (int)dal.GetTotalEmails();

                worker.ReportProgress(0, progress.Clone());

                while (true)
                {
                    ResultSet resultSet = null;
                    using (var client = new WCFClient<IEmailMessageRetrieval>(MArc.WCF.Base.Authentication.Session))
                    {
                        resultSet = ((ISync)client.Client).GetBulkDetailedMessages(archiveStoreGuid, null, ref cookie, null, null, 1000);
                    }

                    // The flag is checked after the fetch, so a stop discards the fetched batch
                    // unarchived; e.Cancel makes RunWorkerCompleted see Cancelled, and no result
                    // is set.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // An empty or missing page means the store is exhausted.
                    if (resultSet.NewMessages == null || resultSet.NewMessages.Length == 0)
                    {
                        break;
                    }

                    Helper.Log("Batch of emails to process: {0}", resultSet.NewMessages.Length);

                    // The list is reused per batch and holds only the new owners of the current
                    // batch.
                    archivedEmail.Clear();

                    foreach (DetailedMessage email in resultSet.NewMessages)
                    {
                        if (email.AddressCollection != null && email.AddressCollection.Length > 0)
                        {
                            foreach (var address in email.AddressCollection)
                            {
                                // Only the first user returned for an address is used.
                                var users = adaInfo.GetUsersByEmail(address.Email);
                                if (users != null && users.Length > 0)
                                {
                                    var userGuid = users[0].Guid;
                                    var userName = users[0].Name;

                                    // A user found under two addresses of one message is added
                                    // once, for the first of them.
                                    if (archivedEmail.Any(a => a.MsgId == email.MessageId && a.Owner.Name.Equals(userGuid)))
                                        continue;

                                    if (email.OwnerCollection != null && email.OwnerCollection.Length > 0)
                                    {
                                        // A user already named as owner, by user guid in
                                        // Owner.Name, is skipped.
                                        if (email.OwnerCollection.Where(t => t.Name.Equals(userGuid)).Count() > 0)
                                            continue;
                                    }

                                    // Owners are added only when Helper.AuthenticateAsPerExclusion
                                    // returns true for this user against the journal exclusions.
                                    if (Helper.AuthenticateAsPerExclusion(journalExclude, userGuid))
                                    {
                                        archivedEmail.Add(new ArchivedEmail()
                                        {
                                            MsgId = email.MessageId,
                                            EmailDate = email.SentDate,
                                            ManualArchive = false,
                                            MsgHash = string.Empty,
                                            UserHash = adaAuth.HashString(userGuid).ToInt64(),
                                            Owner = GetOwner(address, userGuid, userName)
                                        });

                                        // Counts owners, not messages: a message with one new To
                                        // user and one new Cc user adds 2.
                                        result[database.DatabaseName]++;

                                        Helper.Log("  Id: {0}, Subject: {1}, Owner: {2}", email.MessageId, email.Subject ?? "", userName);
                                    }
                                }
                            }
                        }
                    }

                    if (archivedEmail.Count > 0)
                    {
                        // One call per batch writes every new owner gathered from it; a batch with
                        // none makes no call.
                        dal.ArchiveExistingEmail(archivedEmail.ToArray(), adaTokens, true);
                    }

                    // Counts every fetched message, whether or not it gained an owner.
                    progress.CurrentProcessedEmails += resultSet.NewMessages.Length;
                    worker.ReportProgress(0, progress.Clone());
                }

                // Reached only after the last page of the store.
                progress.ProcessedArchiveStores++;
                worker.ReportProgress(0, progress.Clone());
            }

            // Set only on a run that was not cancelled.
            e.Result = result;
        }

        private Owner GetOwner(Address addr, string userGuid, string userName)
        {
            var owner = new Owner
            {
                Name = userGuid,
                UserName = userName,
                Type = addr.Type
            };

            // Any address type other than Bcc, Cc or Sender gives a primary owner; for example To
            // is primary and Cc is not.
            owner.IsPrimary = addr.Type != AddressType.Bcc && addr.Type != AddressType.Cc && addr.Type != AddressType.Sender;

            return owner;
        }

        /// <summary>
        /// Runs on the UI thread with the snapshot made at report time.
        /// </summary>
        private void restoringWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                var progress = e.UserState as Progress;

                // Maximum is set before Value; the processed store count never exceeds the number
                // of stores, so Value stays in range.
                totalProgress.Maximum = progress.MaxArchiveStores;
                totalProgress.Value = progress.ProcessedArchiveStores;
                totalLabel.Text = string.Format("Total Progress: {0} / {1}", progress.ProcessedArchiveStores, progress.MaxArchiveStores);

                archiveLabel.Text = string.Format("Archive Store: '{0}'", progress.CurrentArchiveStoreName);

                // Maximum is set before Value and is raised to the processed count when more emails
                // were paged than the total read before, since a Value above Maximum makes
                // ProgressBar throw.
                archiveProgress.Maximum = (int)Math.Max(progress.CurrentTotalEmails, progress.CurrentProcessedEmails);
                archiveProgress.Value = (int)progress.CurrentProcessedEmails;
                archiveProcess.Text = string.Format("Emails Processed: {0} / {1}", progress.CurrentProcessedEmails, progress.CurrentTotalEmails);

                Helper.Log(progress.ToString());
            }
            catch (Exception ex)
            {
                Helper.ShowError(ex);
            }
        }

        private void restoringWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            startRestoringButton.Text = "Start Restoring";
            WhileProcessingControls(true);

            // Error and Cancelled are checked first because reading e.Result throws when either is
            // set.
            if (e.Error != null)
            {
                Helper.ShowError(e.Error);
            }
            else if (e.Cancelled)
            {
                Helper.ShowInfo("Operation Cancelled.");
            }
            else
            {
                var sb = new StringBuilder(150);
                sb.AppendLine("Successfully Finished.");
                sb.AppendLine("");
                sb.AppendLine("Total owners restored per Archive Store:");
                sb.AppendLine("");

                var results = e.Result as Dictionary<string, int>;
                foreach (var result in results)
                {
                    sb.AppendLine(string.Format("{0}: {1}", result.Key, result.Value));
                }

                Helper.ShowInfo(sb.ToString());
            }
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls, then wires the link, button, load and worker events to
        /// the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.label6 = new Label();
            this.startRestoringButton = new Button();
            this.ProgressGroupBox = new GroupBox();
            this.archiveProcess = new Label();
            this.archiveProgress = new ProgressBar();
            this.archiveLabel = new Label();
            this.totalProgress = new ProgressBar();
            this.totalLabel = new Label();
            this.clearLink = new LinkLabel();
            this.allLink = new LinkLabel();
            this.label1 = new Label();
            this.archiveStoresListBox = new CheckedListBox();
            this.label7 = new Label();
            this.detectDeletedButton = new Button();
            this.restoringWorker = new BackgroundWorker();
            this.ProgressGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label6
            // 
            this.label6.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label6.Location = new Point(342, 248);
            this.label6.Name = "label6";
            this.label6.Size = new Size(254, 36);
            this.label6.TabIndex = 18;
            this.label6.Text = "Start restoring owner from selected Archive Stores";
            this.label6.TextAlign = ContentAlignment.MiddleRight;
            // 
            // startRestoringButton
            // 
            this.startRestoringButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.startRestoringButton.Location = new Point(301, 208);
            this.startRestoringButton.Name = "startRestoringButton";
            this.startRestoringButton.Size = new Size(141, 35);
            this.startRestoringButton.TabIndex = 16;
            this.startRestoringButton.Text = "Start Restoring";
            this.startRestoringButton.UseVisualStyleBackColor = true;
            this.startRestoringButton.Click += new EventHandler(this.startRestoringButton_Click);
            // 
            // ProgressGroupBox
            // 
            this.ProgressGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ProgressGroupBox.Controls.Add(this.archiveProcess);
            this.ProgressGroupBox.Controls.Add(this.archiveProgress);
            this.ProgressGroupBox.Controls.Add(this.archiveLabel);
            this.ProgressGroupBox.Controls.Add(this.startRestoringButton);
            this.ProgressGroupBox.Controls.Add(this.totalProgress);
            this.ProgressGroupBox.Controls.Add(this.totalLabel);
            this.ProgressGroupBox.Location = new Point(312, 41);
            this.ProgressGroupBox.Name = "ProgressGroupBox";
            this.ProgressGroupBox.Size = new Size(464, 272);
            this.ProgressGroupBox.TabIndex = 15;
            this.ProgressGroupBox.TabStop = false;
            this.ProgressGroupBox.Text = "Restoring";
            // 
            // archiveProcess
            // 
            this.archiveProcess.AutoSize = true;
            this.archiveProcess.Location = new Point(22, 153);
            this.archiveProcess.Name = "archiveProcess";
            this.archiveProcess.Size = new Size(124, 17);
            this.archiveProcess.TabIndex = 6;
            this.archiveProcess.Text = "Emails Processed:";
            // 
            // archiveProgress
            // 
            this.archiveProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.archiveProgress.Location = new Point(25, 127);
            this.archiveProgress.Maximum = 10;
            this.archiveProgress.Name = "archiveProgress";
            this.archiveProgress.Size = new Size(417, 23);
            this.archiveProgress.TabIndex = 4;
            // 
            // archiveLabel
            // 
            this.archiveLabel.AutoSize = true;
            this.archiveLabel.Location = new Point(22, 103);
            this.archiveLabel.Name = "archiveLabel";
            this.archiveLabel.Size = new Size(63, 17);
            this.archiveLabel.TabIndex = 3;
            this.archiveLabel.Text = "Archive: ";
            // 
            // totalProgress
            // 
            this.totalProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.totalProgress.Location = new Point(25, 63);
            this.totalProgress.Maximum = 10;
            this.totalProgress.Name = "totalProgress";
            this.totalProgress.Size = new Size(417, 23);
            this.totalProgress.TabIndex = 1;
            // 
            // totalLabel
            // 
            this.totalLabel.AutoSize = true;
            this.totalLabel.Location = new Point(22, 39);
            this.totalLabel.Name = "totalLabel";
            this.totalLabel.Size = new Size(105, 17);
            this.totalLabel.TabIndex = 0;
            this.totalLabel.Text = "Total Progress:";
            // 
            // clearLink
            // 
            this.clearLink.AutoSize = true;
            this.clearLink.Location = new Point(252, 21);
            this.clearLink.Name = "clearLink";
            this.clearLink.Size = new Size(41, 17);
            this.clearLink.TabIndex = 14;
            this.clearLink.TabStop = true;
            this.clearLink.Text = "Clear";
            this.clearLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.clearLink_LinkClicked);
            // 
            // allLink
            // 
            this.allLink.AutoSize = true;
            this.allLink.Location = new Point(223, 21);
            this.allLink.Name = "allLink";
            this.allLink.Size = new Size(23, 17);
            this.allLink.TabIndex = 13;
            this.allLink.TabStop = true;
            this.allLink.Text = "All";
            this.allLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.allLink_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(26, 21);
            this.label1.Name = "label1";
            this.label1.Size = new Size(147, 17);
            this.label1.TabIndex = 12;
            this.label1.Text = "Select Archive Stores:";
            // 
            // archiveStoresListBox
            // 
            this.archiveStoresListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.archiveStoresListBox.CheckOnClick = true;
            this.archiveStoresListBox.FormattingEnabled = true;
            this.archiveStoresListBox.Location = new Point(26, 48);
            this.archiveStoresListBox.Name = "archiveStoresListBox";
            this.archiveStoresListBox.Size = new Size(267, 395);
            this.archiveStoresListBox.TabIndex = 11;
            // 
            // label7
            // 
            this.label7.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label7.Location = new Point(325, 393);
            this.label7.Name = "label7";
            this.label7.Size = new Size(271, 35);
            this.label7.TabIndex = 19;
            this.label7.Text = "Detect and list users across all Archive Stores which no longer exist in AD";
            this.label7.TextAlign = ContentAlignment.MiddleRight;
            // 
            // detectDeletedButton
            // 
            this.detectDeletedButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.detectDeletedButton.Location = new Point(613, 393);
            this.detectDeletedButton.Name = "detectDeletedButton";
            this.detectDeletedButton.Size = new Size(141, 35);
            this.detectDeletedButton.TabIndex = 17;
            this.detectDeletedButton.Text = "Detect Deleted";
            this.detectDeletedButton.UseVisualStyleBackColor = true;
            this.detectDeletedButton.Click += new EventHandler(this.detectDeletedButton_Click);
            // 
            // restoringWorker
            // 
            this.restoringWorker.WorkerReportsProgress = true;
            this.restoringWorker.WorkerSupportsCancellation = true;
            this.restoringWorker.DoWork += new DoWorkEventHandler(this.restoringWorker_DoWork);
            this.restoringWorker.ProgressChanged += new ProgressChangedEventHandler(this.restoringWorker_ProgressChanged);
            this.restoringWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.restoringWorker_RunWorkerCompleted);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(801, 469);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.detectDeletedButton);
            this.Controls.Add(this.ProgressGroupBox);
            this.Controls.Add(this.clearLink);
            this.Controls.Add(this.allLink);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.archiveStoresListBox);
            this.Name = "MainForm";
            this.Text = "Restore Owners";
            this.Load += new EventHandler(this.MainForm_Load);
            this.ProgressGroupBox.ResumeLayout(false);
            this.ProgressGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Plain progress values that the worker fills in; the processed counts are shown against the
    /// maximum and total counts.
    /// </summary>
    public class Progress
    {
        public int MaxArchiveStores
        {
            get;
            set;
        }

        public int ProcessedArchiveStores
        {
            get;
            set;
        }

        public string CurrentArchiveStoreName
        {
            get;
            set;
        }


        public long CurrentTotalEmails
        {
            get;
            set;
        }

        public long CurrentProcessedEmails
        {
            get;
            set;
        }

        public Progress Clone()
        {
            // Every member is a value type or a string, so a memberwise copy is not changed by
            // later updates to the original.
            return (Progress)MemberwiseClone();
        }

        /// <summary>
        /// The log line written for each progress report.
        /// </summary>
        public override string ToString()
        {
            return string.Format("TotalProgress: {0}/{1}, Current AS: {2}, Progress: {3}/{4}.", ProcessedArchiveStores, MaxArchiveStores, CurrentArchiveStoreName,
                                                                                                 CurrentProcessedEmails, CurrentTotalEmails);
        }
    }
}
