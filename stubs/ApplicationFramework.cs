// Stands in for the CAD host's application framework: the add-in contract, services, commands,
// settings kept between runs and named string resources. Plain, written from the add-in's calls.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melnovo.ApplicationFramework
{
    /// <summary>
    /// An add-in that the host starts in a module and stops when the module closes.
    /// </summary>
    public interface IAddin
    {
        string Name { get; }
        string Description { get; }
        void Start(ServiceManager serviceManager);
        void Stop();
    }

    /// <summary>
    /// The services of one module, looked up by type.
    /// </summary>
    public class ServiceManager
    {
        private readonly string mApplicationName;
        private readonly Hashtable mServices = new Hashtable();

        public ServiceManager(string applicationName)
        {
            mApplicationName = applicationName;
        }

        public string ApplicationName
        {
            get { return mApplicationName; }
        }

        public object GetService(Type serviceType)
        {
            return mServices[serviceType];
        }

        public void AddService(Type serviceType, object service)
        {
            mServices[serviceType] = service;
        }
    }

    /// <summary>
    /// A command the host's tools run by key.
    /// </summary>
    public class Command
    {
        private string mKey;
        private int mSelectedIndex;

        public string Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        /// <summary>
        /// The entry of List that a list tool picked before calling Execute.
        /// </summary>
        public int SelectedIndex
        {
            get { return mSelectedIndex; }
            set { mSelectedIndex = value; }
        }

        public virtual void Execute()
        {
        }

        public virtual bool IsValid
        {
            get { return true; }
        }

        public virtual ArrayList List
        {
            get { return new ArrayList(); }
        }
    }

    public class CommandCollection
    {
        private readonly Hashtable mCommands = new Hashtable();

        public void Add(Command command)
        {
            mCommands.Add(command.Key, command);
        }

        public bool ContainsKey(string key)
        {
            return mCommands.ContainsKey(key);
        }

        /// <summary>
        /// The command under the key, or null.
        /// </summary>
        public Command this[string key]
        {
            get { return (Command)mCommands[key]; }
        }
    }

    public class CommandManager
    {
        private readonly CommandCollection mCommands = new CommandCollection();

        public CommandCollection Commands
        {
            get { return mCommands; }
        }
    }

    /// <summary>
    /// Named values of one settings group; null for a name never set.
    /// </summary>
    [Serializable]
    public class SettingsGroup
    {
        private readonly Hashtable mValues = new Hashtable();

        public object this[string name]
        {
            get { return mValues[name]; }
            set { mValues[name] = value; }
        }
    }

    public class SettingsGroupCollection
    {
        private Hashtable mGroups = new Hashtable();

        /// <summary>
        /// The group of that name, or null.
        /// </summary>
        public SettingsGroup this[string name]
        {
            get { return (SettingsGroup)mGroups[name]; }
        }

        public SettingsGroup Add(string name)
        {
            SettingsGroup group = new SettingsGroup();
            mGroups[name] = group;
            return group;
        }

        internal Hashtable Groups
        {
            get { return mGroups; }
            set { mGroups = value; }
        }
    }

    /// <summary>
    /// Settings groups read from a file when created and written back by Save.
    /// </summary>
    public class SettingsManager
    {
        private readonly string mFileName;
        private readonly SettingsGroupCollection mSettingsGroups = new SettingsGroupCollection();

        public SettingsManager(string fileName)
        {
            mFileName = fileName;
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    mSettingsGroups.Groups = (Hashtable)new BinaryFormatter().Deserialize(stream);
                }
            }
        }

        public SettingsGroupCollection SettingsGroups
        {
            get { return mSettingsGroups; }
        }

        public void Save()
        {
            using (FileStream stream = File.Create(mFileName))
            {
                new BinaryFormatter().Serialize(stream, mSettingsGroups.Groups);
            }
        }
    }

    /// <summary>
    /// Strings of named resource sets, found as "name.resources" in the loaded assemblies.
    /// </summary>
    public class ResourceManager
    {
        private static readonly ResourceManager mInstance = new ResourceManager();
        private readonly Hashtable mSets = new Hashtable();

        public static ResourceManager Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// The string of the key in the set, or null when either is missing.
        /// </summary>
        public string GetString(string key, string setName)
        {
            System.Resources.ResourceManager set = (System.Resources.ResourceManager)mSets[setName];
            if (set == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (!assembly.IsDynamic && Array.IndexOf(assembly.GetManifestResourceNames(), setName + ".resources") >= 0)
                    {
                        set = new System.Resources.ResourceManager(setName, assembly);
                        mSets[setName] = set;
                        break;
                    }
                }
            }
            return set == null ? null : set.GetString(key);
        }
    }
}
