/*
 * Describes a runtime module loaded from XML: its name, title, description, type and the plugins
 * that Runtime runs when the module is loaded.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime.Plugins;
using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Runtime
{
    [Diagnostics.Tag("Runtime")]
    public class RuntimeModule : IDatatableElement
    {
        #region Constructor

        public RuntimeModule()
        {
        }

        #endregion Constructor

        public string Description
        {
            get;
            private set;
        }
        [XmlIgnore]
        public StaticString Name
        {
            get;
            private set;
        }
        /// <summary>
        /// XML form of Name. Reading converts the StaticString to text, and writing converts text
        /// to a StaticString, which Runtime uses to look the module up.
        /// </summary>
        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return this.Name.ToString();
            }
            set
            {
                this.Name = (StaticString)value;
            }
        }
        /// <summary>
        /// Each Plugins child element named DatabasePlugin is read as a DatabasePlugin.
        /// </summary>
        [XmlArray("Plugins"), XmlArrayItem(ElementName = "DatabasePlugin", Type = typeof(DatabasePlugin))]
        public RuntimePlugin[] Plugins
        {
            get;
            private set;
        }
        public string Title
        {
            get;
            private set;
        }
        [XmlAttribute]
        public RuntimeModuleType Type
        {
            get;
            private set;
        }
    }
}
