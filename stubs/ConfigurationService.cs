// Stand-in for the archive's configuration service: the stores and the journal-archiving
// exclusion come from the server data file (see ServerData).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MArc.ConfigurationService.Base;
using Store.Core;

namespace MArc.ConfigurationService.Base
{
    public class Database
    {
        public string DatabaseName { get; set; }
        public string Guid { get; set; }
        public bool ReadOnly { get; set; }
    }

    public enum ExcludeMode
    {
        None,
        Include,
        Exclude,
        IncludeExcludeOwner,
        ExcludeExcludeOwner
    }

    public enum ExcludeEntryType
    {
        UserGuid,
        Group,
        Email
    }

    public class ExcludeEntry
    {
        public ExcludeEntryType Type { get; set; }
        public string Data { get; set; }
    }

    public class ArchivingExclude
    {
        public ExcludeMode Mode { get; set; }
        public List<ExcludeEntry> Entries { get; set; }
    }
}

namespace MArc.ConfigurationService
{
    public class CSClient : IDisposable
    {
        public StoreConfiguration Store { get { return new StoreConfiguration(); } }
        public ArchivingConfiguration Archiving { get { return new ArchivingConfiguration(); } }

        public void Dispose()
        {
        }
    }

    public class StoreConfiguration
    {
        public Database[] Databases
        {
            get
            {
                return ServerData.Load().Elements("store").Select(s => new Database
                {
                    DatabaseName = (string)s.Attribute("name"),
                    Guid = (string)s.Attribute("guid"),
                    ReadOnly = (bool?)s.Attribute("readOnly") ?? false
                }).ToArray();
            }
        }
    }

    public class ArchivingConfiguration
    {
        public JournalArchivingConfiguration JournalArchiving { get { return new JournalArchivingConfiguration(); } }
    }

    public class JournalArchivingConfiguration
    {
        public FullArchivingConfiguration FullArchiving { get { return new FullArchivingConfiguration(); } }
    }

    public class FullArchivingConfiguration
    {
        /// <summary>
        /// A file without an exclude element has mode None and no entries.
        /// </summary>
        public ArchivingExclude Exclude
        {
            get
            {
                var exclude = ServerData.Load().Element("exclude") ?? new XElement("exclude");
                return new ArchivingExclude
                {
                    Mode = (ExcludeMode)Enum.Parse(typeof(ExcludeMode), (string)exclude.Attribute("mode") ?? "None"),
                    Entries = exclude.Elements("entry").Select(e => new ExcludeEntry
                    {
                        Type = (ExcludeEntryType)Enum.Parse(typeof(ExcludeEntryType), (string)e.Attribute("type")),
                        Data = e.Value
                    }).ToList()
                };
            }
        }
    }
}
