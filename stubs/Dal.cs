// Stand-in for the archive's store data layer: reads and writes the messages' owners in the server
// data file (see ServerData).
using System.Linq;
using System.Xml.Linq;
using Store.Core;
using Store.Dal.Elements;
using Store.Dal.Elements.Email;

namespace Store.Dal.Elements
{
    public enum AddressType
    {
        From,
        Sender,
        To,
        Cc,
        Bcc
    }

    public class Address
    {
        public string Email { get; set; }
        public AddressType Type { get; set; }
    }

    public class Owner
    {
        public string Name { get; set; }
        public string UserName { get; set; }
        public AddressType Type { get; set; }
        public bool IsPrimary { get; set; }
    }
}

namespace Store.Dal.Elements.Email
{
    public class ArchivedEmail
    {
        public long MsgId { get; set; }
        public System.DateTime EmailDate { get; set; }
        public bool ManualArchive { get; set; }
        public string MsgHash { get; set; }
        public long UserHash { get; set; }
        public Owner Owner { get; set; }
    }
}

namespace Store.Dal
{
    public enum DataStoreOperation
    {
        Local
    }

    public class DalEmailFactory
    {
        public static DalEmailFactory CreateInstance()
        {
            return new DalEmailFactory();
        }

        public DalEmail CreateConnection(string archiveStoreGuid, DataStoreOperation operation)
        {
            return new DalEmail(archiveStoreGuid);
        }
    }

    public class DalEmail
    {
        private readonly string storeGuid;

        internal DalEmail(string storeGuid)
        {
            this.storeGuid = storeGuid;
        }

        public long GetTotalEmails()
        {
            return MessageService.FindStore(ServerData.Load(), storeGuid).Elements("message").Count();
        }

        /// <summary>
        /// Adds each email's owner to the stored message with its MsgId, then saves the file.
        /// </summary>
        public void ArchiveExistingEmail(ArchivedEmail[] emails, string[] tokens, bool existing)
        {
            var root = ServerData.Load();
            var store = MessageService.FindStore(root, storeGuid);
            foreach (var email in emails)
            {
                var message = store.Elements("message").First(m => (long)m.Attribute("id") == email.MsgId);
                message.Add(new XElement("owner",
                    new XAttribute("name", email.Owner.Name),
                    new XAttribute("userName", email.Owner.UserName),
                    new XAttribute("type", email.Owner.Type),
                    new XAttribute("primary", email.Owner.IsPrimary)));
            }
            ServerData.Save(root);
        }
    }
}
