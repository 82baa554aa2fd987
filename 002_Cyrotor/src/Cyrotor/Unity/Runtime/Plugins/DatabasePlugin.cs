/*
 * Runtime plugin, configured from XML, that loads database files for one data type. The DataType
 * attribute is resolved to a System.Type when it is deserialized. LoadPlugin then expands each
 * FilePath entry into concrete files and passes each one, with the configured attribute overrides
 * and extra types, to Databases.LoadDatabase. It stops with a RuntimePluginLoadException at the
 * first file that fails.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Xml.Serialization;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Runtime.Plugins
{
    public class DatabasePlugin : RuntimePlugin
    {
        [XmlIgnore]
        public System.Type DataType
        {
            get;
            private set;
        }
        /// <summary>
        /// Each repeated FilePath element becomes one entry. An entry may name a file, a directory,
        /// or a folder plus a wildcard file pattern.
        /// </summary>
        [XmlElement("FilePath")]
        public string[] FilePaths
        {
            get;
            private set;
        }
        [XmlArray("ExtraTypes"), XmlArrayItem("ExtraType", typeof(XmlExtraType))]
        public XmlExtraType[] ExtraTypes
        {
            get;
            set;
        }
        [XmlArray("Overrides"), XmlArrayItem("Override", typeof(XmlAttributeOverride))]
        public XmlAttributeOverride[] Overrides
        {
            get;
            set;
        }
        [XmlAttribute("DataType")]
        public string XmlSerializableDataType
        {
            // Empty when the type is unresolved, which is the condition LoadPlugin tests first.
            get
            {
                if (this.DataType == null)
                {
                    return string.Empty;
                }
                return this.DataType.ToString();
            }
            // Resolves the name with Type.GetType, which, without an assembly-qualified name,
            // searches only the calling assembly and mscorlib. On failure it logs an error, and
            // for each loaded assembly that does define the name it logs a hint with the
            // assembly-qualified name. Exceptions are caught, leaving DataType unchanged if the
            // lookup itself threw.
            set
            {
                try
                {
                    this.DataType = Type.GetType(value);
                    if (this.DataType == null)
                    {
                        Diagnostics.LogError("Data type '{0}' could not be resolved.", new object[]
					    {
						    value
					    });
                        foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            System.Type type = assembly.GetType(value);
                            if (type != null)
                            {
                                Diagnostics.LogError("Data type '{0}' could not be resolved. However a matching data type was found in another assembly, try using the assembly qualified name: {1}.", new object[]
						        {
							        value,
							        type.AssemblyQualifiedName
						        });
                            }
                        }
                    }
                }
                catch
                { }
            }
        }

        public override void LoadPlugin()
        {
            if (string.IsNullOrEmpty(this.XmlSerializableDataType))
            {
                throw new RuntimePluginLoadException("Data type is either null or empty.");
            }
            if (this.DataType == null)
            {
                throw new RuntimePluginLoadException("Type is null for data type '" + this.XmlSerializableDataType + "'.");
            }
            Diagnostics.Log("Loading plugin files for database of type '{0}'...", new object[]
			{
				this.DataType.ToString()
			});
            foreach (string messyPath in this.FilePaths)
            {
                // Relative entries are resolved by the framework's Path.GetFullPath before the
                // three cases below are tried.
                string path = Cyrotor.Unity.Framework.Path.GetFullPath(messyPath);
                if (System.IO.File.Exists(path))
                {
                    if (!Databases.LoadDatabase(this.DataType, path, this.Overrides, this.ExtraTypes))
                    {
                        string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, path);
                        throw new RuntimePluginLoadException(message);
                    }
                }
                else if (Directory.Exists(path))
                {
                    string[] files = Directory.GetFiles(path);
                    // Files in a directory are sorted by name so they load in a fixed order.
                    Array.Sort<string>(files);
                    for (int j = 0; j < files.Length; j++)
                    {
                        if (!Databases.LoadDatabase(this.DataType, files[j], this.Overrides, this.ExtraTypes))
                        {
                            string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, files[j]);
                            throw new RuntimePluginLoadException(message);
                        }
                    }
                }
                else
                {
                    string folder = System.IO.Path.GetDirectoryName(path);
                    string searchPattern = System.IO.Path.GetFileName(path);
                    if (Directory.Exists(folder))
                    {
                        string[] array = Directory.GetFiles(folder, searchPattern);
                        Array.Sort<string>(array);
                        for (int j = 0; j < array.Length; j++)
                        {
                            if (!Databases.LoadDatabase(this.DataType, array[j], this.Overrides, this.ExtraTypes))
                            {
                                string message = string.Format("The database of type '{0}' has failed to load the file '{1}'.", this.DataType, array[j]);
                                throw new RuntimePluginLoadException(message);
                            }
                        }
                    }
                }
            }
        }
    }
}
