// Stand-in for the archive's directory (ADA): the users and groups come from the server data file
// (see ServerData). Sign-in and the call context are plain stand-ins, not a real directory.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Xml.Linq;
using MArc.Ada.Security;
using Store.Core;

namespace MArc.Ada.Security
{
    public class AdaIdentity
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        internal AdaIdentity(XElement user)
        {
            Guid = (string)user.Attribute("guid");
            Name = (string)user.Attribute("name");
        }
    }

    /// <summary>
    /// Plain stand-in: holds nothing.
    /// </summary>
    public class AdaCallContext : IDisposable
    {
        public static AdaCallContext Enter(bool impersonate)
        {
            return new AdaCallContext();
        }

        public void Dispose()
        {
        }
    }
}

namespace MArc.Ada.Services
{
    public class AdaInformation
    {
        public static AdaInformation CreateInstance()
        {
            return new AdaInformation();
        }

        public AdaIdentity GetAccountByLoginName(string loginName)
        {
            return ServerData.Load().Elements("user")
                .Where(u => ServerData.Same((string)u.Attribute("login"), loginName))
                .Select(u => new AdaIdentity(u)).FirstOrDefault();
        }

        public AdaIdentity[] GetUsersByEmail(string email)
        {
            return ServerData.Load().Elements("user")
                .Where(u => u.Elements("email").Any(m => ServerData.Same(m.Value, email)))
                .Select(u => new AdaIdentity(u)).ToArray();
        }

        public string[] GetUsersGuidByEmail(string email)
        {
            return GetUsersByEmail(email).Select(u => u.Guid).ToArray();
        }

        /// <summary>
        /// Throws when the file has no group of that name.
        /// </summary>
        public string[] GetGroupMembersGuids(string group)
        {
            var found = ServerData.Load().Elements("group").FirstOrDefault(g => ServerData.Same((string)g.Attribute("name"), group));
            if (found == null)
            {
                throw new ArgumentException("Group not found in the directory: " + group);
            }
            return found.Elements("member").Select(m => (string)m.Attribute("guid")).ToArray();
        }
    }

    /// <summary>
    /// Sign-in is a plain stand-in: the principal is the OS user.
    /// </summary>
    public class AdaAuthentication
    {
        public static AdaAuthentication CreateInstance()
        {
            return new AdaAuthentication();
        }

        public string ViewAllEmailsToken { get { return "ViewAllEmails"; } }

        public IPrincipal Authenticate()
        {
            return new GenericPrincipal(new GenericIdentity(Environment.UserName), new string[0]);
        }

        public AdaHash HashString(string value)
        {
            using (var sha = SHA256.Create())
            {
                return new AdaHash(sha.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }
    }

    public class AdaHash
    {
        private readonly byte[] bytes;

        public AdaHash(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public long ToInt64()
        {
            return BitConverter.ToInt64(bytes, 0);
        }
    }
}
