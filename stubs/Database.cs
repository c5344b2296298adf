// Stands in for the CAD host's database: elements with owner, members, type, name and attributes,
// read from a small text file into the current MDB. Plain, written from the add-in's calls.
//
// File format: a section per database, "[TYPE]" or "[TYPE READONLY]" with TYPE a DbType name;
// then one element a line, "ELEMENTTYPE [/NAME] [ATTRIBUTE=VALUE ...]", indented two spaces per
// level below its owner. A value is TRUE or FALSE, an element reference (a name or "=a/b"), a
// comma-separated list of references, or text (in double quotes when it holds spaces).
// INVISIBLE=TRUE marks an element invisible; DBWRIT defaults to the section's write state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Melnovo.Pdms.Database
{
    public enum DbType
    {
        WORLD,
        DRAFT,
        CATALOGUE,
        SPOOLER,
        DIAGRAM,
        DICTIONARY,
        SYSTEM_ADMIN,
        SYSTEM_GLOBAL,
        MANUFACTURING,
        PROPERTY
    }

    public enum DbWriteMode
    {
        ReadWrite,
        ReadOnly
    }

    public enum DbNounField
    {
        DcfGen1BNoun
    }

    public enum DbAttributeType
    {
        TEXT,
        BOOL,
        ELEMENT
    }

    /// <summary>
    /// An attribute, made once per name.
    /// </summary>
    public class DbAttribute
    {
        private static readonly Hashtable mAttributes = new Hashtable();
        private readonly string mName;
        private readonly DbAttributeType mType;
        private readonly bool mIsArray;

        private DbAttribute(string name, DbAttributeType type, bool isArray)
        {
            mName = name;
            mType = type;
            mIsArray = isArray;
        }

        public string Name
        {
            get { return mName; }
        }

        public DbAttributeType Type
        {
            get { return mType; }
        }

        public bool IsArray
        {
            get { return mIsArray; }
        }

        /// <summary>
        /// The attribute of that name, made with the given type when it is new.
        /// </summary>
        internal static DbAttribute Get(string name, DbAttributeType type, bool isArray)
        {
            DbAttribute attribute = (DbAttribute)mAttributes[name];
            if (attribute == null)
            {
                attribute = new DbAttribute(name, type, isArray);
                mAttributes[name] = attribute;
            }
            return attribute;
        }
    }

    public static class DbAttributeInstance
    {
        public static readonly DbAttribute NAME = DbAttribute.Get("NAME", DbAttributeType.TEXT, false);
        public static readonly DbAttribute FLNM = DbAttribute.Get("FLNM", DbAttributeType.TEXT, false);
        public static readonly DbAttribute PARNAM = DbAttribute.Get("PARNAM", DbAttributeType.TEXT, false);
        public static readonly DbAttribute DBWRIT = DbAttribute.Get("DBWRIT", DbAttributeType.BOOL, false);
    }

    /// <summary>
    /// An element type, made once per name, so data can use any type.
    /// </summary>
    public class DbElementType
    {
        private static readonly Hashtable mTypes = new Hashtable();
        private readonly string mName;

        private DbElementType(string name)
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
        }

        public override string ToString()
        {
            return mName;
        }

        internal static DbElementType Get(string name)
        {
            DbElementType type = (DbElementType)mTypes[name];
            if (type == null)
            {
                type = new DbElementType(name);
                mTypes[name] = type;
            }
            return type;
        }
    }

    public static class DbElementTypeInstance
    {
        public static readonly DbElementType APPLDWORLD = DbElementType.Get("APPLDWORLD");
        public static readonly DbElementType AREAWLD = DbElementType.Get("AREAWLD");
        public static readonly DbElementType ASDFWL = DbElementType.Get("ASDFWL");
        public static readonly DbElementType ASSOWL = DbElementType.Get("ASSOWL");
        public static readonly DbElementType ASWLD = DbElementType.Get("ASWLD");
        public static readonly DbElementType BBLOCK = DbElementType.Get("BBLOCK");
        public static readonly DbElementType BLOCK = DbElementType.Get("BLOCK");
        public static readonly DbElementType BUWLD = DbElementType.Get("BUWLD");
        public static readonly DbElementType COMWLD = DbElementType.Get("COMWLD");
        public static readonly DbElementType CYMWRL = DbElementType.Get("CYMWRL");
        public static readonly DbElementType DOWLD = DbElementType.Get("DOWLD");
        public static readonly DbElementType FMWLD = DbElementType.Get("FMWLD");
        public static readonly DbElementType GBLOCK = DbElementType.Get("GBLOCK");
        public static readonly DbElementType GPWLD = DbElementType.Get("GPWLD");
        public static readonly DbElementType GRIDWLD = DbElementType.Get("GRIDWLD");
        public static readonly DbElementType HBLWLD = DbElementType.Get("HBLWLD");
        public static readonly DbElementType HCMWLD = DbElementType.Get("HCMWLD");
        public static readonly DbElementType LIBY = DbElementType.Get("LIBY");
        public static readonly DbElementType LINKWLD = DbElementType.Get("LINKWLD");
        public static readonly DbElementType MOGWLD = DbElementType.Get("MOGWLD");
        public static readonly DbElementType PTWLD = DbElementType.Get("PTWLD");
        public static readonly DbElementType RLWLD = DbElementType.Get("RLWLD");
        public static readonly DbElementType RSOWLD = DbElementType.Get("RSOWLD");
        public static readonly DbElementType SITE = DbElementType.Get("SITE");
        public static readonly DbElementType SSOWLD = DbElementType.Get("SSOWLD");
        public static readonly DbElementType STDWLD = DbElementType.Get("STDWLD");
        public static readonly DbElementType SYGPWL = DbElementType.Get("SYGPWL");
        public static readonly DbElementType SYSCDA = DbElementType.Get("SYSCDA");
        public static readonly DbElementType SYSMDA = DbElementType.Get("SYSMDA");
        public static readonly DbElementType TPWLD = DbElementType.Get("TPWLD");
        public static readonly DbElementType TUBING = DbElementType.Get("TUBING");
        public static readonly DbElementType VMSUBV = DbElementType.Get("VMSUBV");
    }

    /// <summary>
    /// An element of a database, or the null element (IsNull) where none was found.
    /// </summary>
    public class DbElement
    {
        private static readonly DbElement mNullElement = new DbElement(null, null, null, null, 0);
        private readonly Db mDb;
        private readonly DbElement mOwner;
        private readonly DbElementType mElementType;
        private readonly string mName;
        private readonly int mSequence;
        private readonly List<DbElement> mMembers = new List<DbElement>();
        private readonly List<DbAttribute> mAttributes = new List<DbAttribute>();
        private readonly Hashtable mValues = new Hashtable();

        internal DbElement(Db db, DbElement owner, DbElementType elementType, string name, int sequence)
        {
            mDb = db;
            mOwner = owner;
            mElementType = elementType;
            mName = name;
            mSequence = sequence;
        }

        internal static DbElement NullElement
        {
            get { return mNullElement; }
        }

        /// <summary>
        /// The element of that name, or of that "=a/b" reference; the null element if none.
        /// </summary>
        public static DbElement GetElement(string name)
        {
            return MDB.CurrentMDB.Find(name);
        }

        public bool IsNull
        {
            get { return mDb == null; }
        }

        public bool IsValid
        {
            get { return mDb != null; }
        }

        public DbType DbType
        {
            get { return mDb == null ? DbType.WORLD : mDb.Type; }
        }

        public DbElementType ElementType
        {
            get { return mElementType; }
        }

        public DbElement[] Members()
        {
            return mMembers.ToArray();
        }

        /// <summary>
        /// The database number and the element's number within it.
        /// </summary>
        public int[] RefNo()
        {
            return new int[] { mDb == null ? 0 : mDb.Number, mSequence };
        }

        public DbAttribute[] GetAttributes()
        {
            List<DbAttribute> attributes = new List<DbAttribute>();
            attributes.Add(DbAttributeInstance.NAME);
            attributes.Add(DbAttributeInstance.FLNM);
            attributes.Add(DbAttributeInstance.DBWRIT);
            foreach (DbAttribute attribute in mAttributes)
            {
                if (!attributes.Contains(attribute))
                {
                    attributes.Add(attribute);
                }
            }
            return attributes.ToArray();
        }

        /// <summary>
        /// NAME is empty for an unnamed element; FLNM is the name, else "TYPE n of OWNER".
        /// </summary>
        public string GetString(DbAttribute attribute)
        {
            if (attribute == DbAttributeInstance.NAME)
            {
                return mName == null ? "" : mName;
            }
            if (attribute == DbAttributeInstance.FLNM)
            {
                if (mName != null || mDb == null)
                {
                    return mName == null ? "" : mName;
                }
                if (mOwner == null)
                {
                    return mElementType.Name;
                }
                int number = 1 + mOwner.mMembers.FindAll(delegate(DbElement member) { return member.mElementType == mElementType; }).IndexOf(this);
                return mElementType.Name + " " + number + " of " + mOwner.GetString(DbAttributeInstance.FLNM);
            }
            if (attribute == DbAttributeInstance.DBWRIT)
            {
                return GetBool(attribute) ? "TRUE" : "FALSE";
            }
            string value = (string)mValues[attribute.Name];
            return value == null ? "" : value;
        }

        public bool GetBool(DbAttribute attribute)
        {
            if (attribute == DbAttributeInstance.DBWRIT && !mValues.ContainsKey(attribute.Name))
            {
                return mDb != null && !mDb.ReadOnly;
            }
            return (string)mValues[attribute.Name] == "TRUE";
        }

        /// <summary>
        /// The element that a reference attribute names; the null element when it names none.
        /// </summary>
        public DbElement GetElement(DbAttribute attribute)
        {
            string value = (string)mValues[attribute.Name];
            return value == null ? mNullElement : GetElement(value);
        }

        internal bool Invisible
        {
            get { return (string)mValues["INVISIBLE"] == "TRUE"; }
        }

        internal void AddMember(DbElement member)
        {
            mMembers.Add(member);
        }

        internal void SetValue(string name, string value)
        {
            DbAttributeType type = DbAttributeType.TEXT;
            if (value == "TRUE" || value == "FALSE")
            {
                type = DbAttributeType.BOOL;
            }
            else if (value.StartsWith("/") || value.StartsWith("="))
            {
                type = DbAttributeType.ELEMENT;
            }
            mAttributes.Add(DbAttribute.Get(name, type, type == DbAttributeType.ELEMENT && value.Contains(",")));
            mValues[name] = value;
        }

        public override string ToString()
        {
            return GetString(DbAttributeInstance.FLNM);
        }
    }

    /// <summary>
    /// One database: a section of the file.
    /// </summary>
    public class Db
    {
        private readonly DbType mType;
        private readonly bool mReadOnly;
        private readonly int mNumber;
        private readonly List<DbElement> mElements = new List<DbElement>();

        internal Db(DbType type, bool readOnly, int number)
        {
            mType = type;
            mReadOnly = readOnly;
            mNumber = number;
        }

        internal DbType Type
        {
            get { return mType; }
        }

        internal bool ReadOnly
        {
            get { return mReadOnly; }
        }

        internal int Number
        {
            get { return mNumber; }
        }

        internal List<DbElement> Elements
        {
            get { return mElements; }
        }

        /// <summary>
        /// The first element whose attribute has that value; the null element if none.
        /// </summary>
        public DbElement FindElement(string value, DbAttribute attribute)
        {
            foreach (DbElement element in mElements)
            {
                if (element.GetString(attribute) == value)
                {
                    return element;
                }
            }
            return DbElement.NullElement;
        }
    }

    /// <summary>
    /// The databases of the open project.
    /// </summary>
    public class MDB
    {
        private static MDB mCurrentMDB = new MDB();
        private readonly List<Db> mDbs = new List<Db>();

        public static MDB CurrentMDB
        {
            get { return mCurrentMDB; }
        }

        /// <summary>
        /// Makes the databases of the file the current MDB.
        /// </summary>
        public static void Load(string fileName)
        {
            MDB mdb = new MDB();
            Db db = null;
            List<DbElement> owners = new List<DbElement>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                string text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }
                if (text.StartsWith("["))
                {
                    string[] header = text.Trim('[', ']').Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    DbType type = (DbType)Enum.Parse(typeof(DbType), header[0], true);
                    db = new Db(type, header.Length > 1 && header[1].ToUpperInvariant() == "READONLY", mdb.mDbs.Count + 1);
                    mdb.mDbs.Add(db);
                    owners.Clear();
                    continue;
                }
                int level = (line.Length - line.TrimStart(' ').Length) / 2;
                if (db == null || level > owners.Count)
                {
                    throw new FormatException("Misplaced element line: " + line);
                }
                owners.RemoveRange(level, owners.Count - level);
                DbElement owner = level > 0 ? owners[level - 1] : null;

                MatchCollection words = Regex.Matches(text, "(?:[^\\s\"]+|\"[^\"]*\")+");
                string name = null;
                for (int i = 1; i < words.Count; i++)
                {
                    if (!words[i].Value.Contains("="))
                    {
                        name = words[i].Value;
                    }
                }
                DbElement element = new DbElement(db, owner, DbElementType.Get(words[0].Value.ToUpperInvariant()), name, db.Elements.Count + 1);
                for (int i = 1; i < words.Count; i++)
                {
                    string word = words[i].Value;
                    int equals = word.IndexOf('=');
                    if (equals > 0)
                    {
                        element.SetValue(word.Substring(0, equals).ToUpperInvariant(), word.Substring(equals + 1).Trim('"'));
                    }
                }
                db.Elements.Add(element);
                if (owner != null)
                {
                    owner.AddMember(element);
                }
                owners.Add(element);
            }
            mCurrentMDB = mdb;
        }

        /// <summary>
        /// The top element of the first database of the type; the null element if there is none.
        /// </summary>
        public DbElement GetFirstWorld(DbType type)
        {
            Db db = GetFirstDB(type);
            return db.Elements.Count > 0 ? db.Elements[0] : DbElement.NullElement;
        }

        /// <summary>
        /// The first database of the type; an empty one when the MDB has none.
        /// </summary>
        public Db GetFirstDB(DbType type)
        {
            foreach (Db db in mDbs)
            {
                if (db.Type == type)
                {
                    return db;
                }
            }
            return new Db(type, true, 0);
        }

        /// <summary>
        /// ReadWrite when a database of the type is writable, else ReadOnly.
        /// </summary>
        public DbWriteMode WriteMode(DbType type)
        {
            foreach (Db db in mDbs)
            {
                if (db.Type == type && !db.ReadOnly)
                {
                    return DbWriteMode.ReadWrite;
                }
            }
            return DbWriteMode.ReadOnly;
        }

        internal DbElement Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return DbElement.NullElement;
            }
            string[] numbers = name.TrimStart('=').Split('/');
            int dbNumber = 0;
            int sequence = 0;
            bool isRefNo = name.StartsWith("=") && numbers.Length == 2 &&
                int.TryParse(numbers[0], out dbNumber) && int.TryParse(numbers[1], out sequence);
            foreach (Db db in mDbs)
            {
                foreach (DbElement element in db.Elements)
                {
                    if (isRefNo ? element.RefNo()[0] == dbNumber && element.RefNo()[1] == sequence
                                : element.GetString(DbAttributeInstance.NAME) == name)
                    {
                        return element;
                    }
                }
            }
            return DbElement.NullElement;
        }
    }

    /// <summary>
    /// The open project.
    /// </summary>
    public class Project
    {
        private static readonly Project mCurrentProject = new Project();
        private bool mIsGlobal;

        public static Project CurrentProject
        {
            get { return mCurrentProject; }
        }

        /// <summary>
        /// Set by the host for a project shared between sites.
        /// </summary>
        public bool IsGlobal
        {
            get { return mIsGlobal; }
            set { mIsGlobal = value; }
        }
    }
}
