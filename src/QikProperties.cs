/*
 * Loads a properties file into an ordered list of entries, lets the caller choose a host session,
 * exposes the six per-session entries the code knows about, and writes the list back. Load reads
 * every line and groups comment lines with the key line that follows them, so saving rebuilds the
 * file in its original order. Setting HostSession rebuilds the key table and rebinds the six
 * properties, which stay null until then. AddMissingProperty also depends on that table. Sessions
 * lists the session names found in the keys.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace LandeLio
{
    class QikProperties
    {
        /// <summary>
        /// File path read by Load and overwritten by SaveFile.
        /// </summary>
        string _path;
        /// <summary>
        /// Session name, set from a "hostaccess" line during parsing or by the HostSession setter.
        /// </summary>
        string _hostSession;
        /// <summary>
        /// All entries in file order, including blank-line entries and a final key-less entry that
        /// holds any trailing comments.
        /// </summary>
        List<QikPropertiesEntry> _lines;
        /// <summary>
        /// Maps each full per-session key to its type name, such as
        /// "hostaccess.S1.commlink.JSAPI.lineIATA" to "LineIata". It is null until HostSession is
        /// first set.
        /// </summary>
        private Dictionary<string, string> _Keys;
        /// <summary>
        /// These six fields hold references into _lines, so changing their Value changes what
        /// SaveFile writes.
        /// </summary>
        private QikPropertiesEntry _driver;
        private QikPropertiesEntry _primaryHost;
        private QikPropertiesEntry _sabservHost;
        private QikPropertiesEntry _sabservURL;
        private QikPropertiesEntry _lineIata;
        private QikPropertiesEntry _profileName;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public QikPropertiesEntry ProfileName
        {
            get
            {
                return _profileName;
            }
        }

        /// <summary>
        /// This access is used to access the driver key that was detected in the file.
        /// </summary>
        public QikPropertiesEntry Driver
        {
            get
            {
                return _driver;
            }
        }

        public QikPropertiesEntry PrimaryHost
        {
            get
            {
                return _primaryHost;
            }
        }

        public QikPropertiesEntry SabservHost
        {
            get
            {
                return _sabservHost;
            }
        }

        public QikPropertiesEntry SabservURL
        {
            get
            {
                return _sabservURL;
            }
        }

        public QikPropertiesEntry LineIata
        {
            get
            {
                return _lineIata;
            }
        }

        /// <summary>
        /// The distinct session parts of the "hostaccess.session.name" keys, in file order.
        /// </summary>
        public string[] Sessions
        {
            get
            {
                // Keys are split on dots, and a key needs at least three parts with "hostaccess"
                // as the first. For example "hostaccess.S1.commlink.JSAPI.lineIATA" gives "S1",
                // while the bare "hostaccess" key, blank-line keys and the null-keyed trailing
                // entry are skipped.
                return _lines.Where(x => x.Key != null)
                    .Select(x => x.Key.Split('.'))
                    .Where(x => x.Length > 2 && x[0].Equals("hostaccess"))
                    .Select(x => x[1]).Distinct().ToArray();
            }
        }

        private QikProperties() { }

        public static QikProperties Load(string path)
        {
            // The private constructor forces construction through Load, so _lines exists and is
            // filled before any other member runs.
            var file = new QikProperties();
            file._path = path;
            file._lines = new List<QikPropertiesEntry>();
            file.ParseLineData();
            return file;
        }

        private void ParseLineData()
        {
            log.Debug("Reading qik.properties");
            // Reads the whole file at once. A missing or unreadable file makes the exception
            // escape from Load.
            string[] data = File.ReadAllLines(_path, Encoding.Default);
            // Comment lines pile up on this pending entry until a non-comment line gives it a key,
            // so each entry carries the comments written above it.
            QikPropertiesEntry next = new QikPropertiesEntry();
            foreach(string line in data)
            {
                log.Debug("Read: " + line);
                if (line.StartsWith("#"))
                {
                    next.AddComment(line);
                    continue;
                }
                else
                {
                    // Every other line, blank ones included, becomes an entry. A blank line gets
                    // an empty key, which ToString writes as an empty line, so blank lines are
                    // kept on save.
                    next.SetKeyAndValue(line);
                    _lines.Add(next);
                    // A line that is "hostaccess=..." sets the session field directly, without
                    // rebinding the six properties. If such a line appears more than once, the
                    // last one wins.
                    if (next.Key.Equals("hostaccess"))
                    {
                        _hostSession = next.Value;
                    }
                    next = new QikPropertiesEntry();
                }
            }
            // Adds the last pending entry even when it holds no comments. Its key stays null, so
            // ToString writes only its comments.
            _lines.Add(next);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach(QikPropertiesEntry line in _lines)
            {
                // An entry without a key (the trailing comments, or a type that matched no key)
                // already ends with its comments' newline, so it gets no extra one.
                builder.Append(line);
                if (line.Key != null)
                {
                    builder.Append(System.Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        public string HostSession
        {
            get
            {
                return _hostSession;
            }
            set
            {
                // Setting the session, even to the same value, rebuilds the key table and rebinds
                // the six properties from scratch.
                _hostSession = value;
                SelectEntries();
            }
        }

        /// <summary>
        /// This method will select the entries that have been selected and is returned to the file
        /// for modification
        /// </summary>
        private void SelectEntries()
        {
            log.Debug("Selecting Entries");
            CreateKeys();
            // Clearing first means a type that is absent for the new session reads as null instead
            // of keeping the previous session's entry. When a key appears more than once, the loop
            // leaves the last occurrence bound.
            _driver = _primaryHost = _sabservHost = _sabservURL = _lineIata = _profileName = null;
            foreach (QikPropertiesEntry entry in _lines)
            {
                string type;
                if(entry.Key != null && _Keys.TryGetValue(entry.Key, out type))
                {
                    DirectAccessProperty(type, entry);
                }
            }
        }

        /// <summary>
        /// Stores the entry in the field named by type. An unknown type string is ignored.
        /// </summary>
        public void DirectAccessProperty(string type, QikPropertiesEntry entry)
        {
            switch (type)
            {
                case "Driver":
                    _driver = entry;
                    break;
                case "PrimaryHost":
                    _primaryHost = entry;
                    break;
                case "LineIata":
                    _lineIata = entry;
                    break;
                case "SabservHost":
                    _sabservHost = entry;
                    break;
                case "SabservURL":
                    _sabservURL = entry;
                    break;
                case "ProfileName":
                    _profileName = entry;
                    break;
            }
        }

        /// <summary>
        /// HostSession must have been set first, because the key comes from _Keys. The key is the
        /// first table entry whose type contains EntryType, so "SabservURL" gives
        /// "hostaccess.&lt;session&gt;.commlink.JSAPI.SABSERVURL". With no match the key stays null
        /// and the entry's pair is not written on save.
        /// </summary>
        public void AddMissingProperty(string EntryType, string value)
        {
            log.Debug("Adding Missing Property " + EntryType);
            QikPropertiesEntry entry = new QikPropertiesEntry();
            // The entry is new, so the Value setter records no history comment.
            entry.Value = value;
            entry.Key = _Keys.FirstOrDefault(x => x.Value.Contains(EntryType)).Key;
            // The new entry goes after the trailing-comments entry, so it is written at the very
            // end of the file.
            _lines.Add(entry);
            DirectAccessProperty(EntryType, entry);
        }

        /// <summary>
        /// Creates the keys that will be utilized in selecting the entries in the file
        /// </summary>
        private void CreateKeys()
        {
            log.Debug("Creating Selection Keys");
            // The table is reused across session changes, and clearing it keeps Add from throwing
            // on duplicate keys.
            if (_Keys == null)
            {
                _Keys = new Dictionary<string, string>();
            }
            else
            {
                _Keys.Clear();
            }

            // Each key is "hostaccess." plus the session plus a fixed suffix. A null session gives
            // keys like "hostaccess..commlink.JSAPI.SABREDriver".
            StringBuilder builder = new StringBuilder("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.SABREDriver");
            _Keys.Add(builder.ToString(), "Driver");

            builder.Clear();
            builder.Append("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.primaryhost.host");
            _Keys.Add(builder.ToString(), "PrimaryHost");

            builder.Clear();
            builder.Append("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.lineIATA");
            _Keys.Add(builder.ToString(), "LineIata");

            builder.Clear();
            builder.Append("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.sabservhost.host");
            _Keys.Add(builder.ToString(), "SabservHost");

            builder.Clear();
            builder.Append("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.profileName");
            _Keys.Add(builder.ToString(), "ProfileName");

            builder.Clear();
            builder.Append("hostaccess.");
            builder.Append(HostSession);
            builder.Append(".commlink.JSAPI.SABSERVURL");
            _Keys.Add(builder.ToString(), "SabservURL");
        }

        /// <summary>
        /// Overwrites the whole file with ToString, using the same encoding the file was read with.
        /// On any write failure it logs the error and returns false instead of throwing.
        /// </summary>
        public bool SaveFile()
        {
            try
            {
                log.Debug("Saving: " + _path);
                File.WriteAllText(_path, ToString(), Encoding.Default);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Unable to Save file", ex);
                return false;
            }
            
        }
    }
}
