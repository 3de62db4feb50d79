// Stand-in for the archive's message-retrieval web service and its WCF client: the messages and
// their owners come from the server data file (see ServerData).
using System;
using System.Linq;
using System.Xml.Linq;
using Store.Core;
using Store.Dal.Elements;

namespace MArc.WCF.Base
{
    public static class Authentication
    {
        /// <summary>
        /// Plain stand-in for the signed-in session.
        /// </summary>
        public static string Session { get { return Environment.UserName; } }
    }

    public class WCFClient<T> : IDisposable where T : class
    {
        public WCFClient(string session)
        {
            Client = new MessageService() as T;
        }

        public T Client { get; private set; }

        public void Dispose()
        {
        }
    }
}

namespace Store.Core
{
    public interface IEmailMessageRetrieval
    {
        User[] GetAllUsers(string filter);
    }

    public interface ISync
    {
        ResultSet GetBulkDetailedMessages(Guid archiveStoreGuid, string folder, ref Cookie cookie, DateTime? from, DateTime? to, int max);
    }

    public class User
    {
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Where paging resumes: the number of messages of the store already returned.
    /// </summary>
    public class Cookie
    {
        internal int Position { get; set; }
    }

    public class ResultSet
    {
        public DetailedMessage[] NewMessages { get; set; }
    }

    public class DetailedMessage
    {
        public long MessageId { get; set; }
        public string Subject { get; set; }
        public DateTime SentDate { get; set; }
        public Address[] AddressCollection { get; set; }
        public Owner[] OwnerCollection { get; set; }
    }

    internal class MessageService : IEmailMessageRetrieval, ISync
    {
        public User[] GetAllUsers(string filter)
        {
            return ServerData.Load().Descendants("owner").Select(o => (string)o.Attribute("userName"))
                .Distinct(StringComparer.OrdinalIgnoreCase).Select(n => new User { DisplayName = n }).ToArray();
        }

        public ResultSet GetBulkDetailedMessages(Guid archiveStoreGuid, string folder, ref Cookie cookie, DateTime? from, DateTime? to, int max)
        {
            var messages = FindStore(ServerData.Load(), archiveStoreGuid.ToString()).Elements("message")
                .Skip(cookie.Position).Take(max).Select(m => new DetailedMessage
                {
                    MessageId = (long)m.Attribute("id"),
                    Subject = (string)m.Attribute("subject"),
                    SentDate = (DateTime)m.Attribute("sent"),
                    AddressCollection = m.Elements("address").Select(a => new Address
                    {
                        Email = (string)a.Attribute("email"),
                        Type = ParseType(a)
                    }).ToArray(),
                    OwnerCollection = m.Elements("owner").Select(o => new Owner
                    {
                        Name = (string)o.Attribute("name"),
                        UserName = (string)o.Attribute("userName"),
                        Type = ParseType(o),
                        IsPrimary = (bool)o.Attribute("primary")
                    }).ToArray()
                }).ToArray();
            cookie.Position += messages.Length;
            return new ResultSet { NewMessages = messages };
        }

        /// <summary>
        /// Throws when the file has no store with that guid.
        /// </summary>
        internal static XElement FindStore(XElement root, string guid)
        {
            var store = root.Elements("store").FirstOrDefault(s => ServerData.Same((string)s.Attribute("guid"), guid));
            if (store == null)
            {
                throw new ArgumentException("Unknown archive store: " + guid);
            }
            return store;
        }

        private static AddressType ParseType(XElement element)
        {
            return (AddressType)Enum.Parse(typeof(AddressType), (string)element.Attribute("type"));
        }
    }
}
