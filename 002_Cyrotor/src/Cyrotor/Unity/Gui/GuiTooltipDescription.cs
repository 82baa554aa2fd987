/*
 * XML-bound tooltip definition. Its class names it in the database, an optional prefab path
 * replaces the default panel, and each PanelFeatureDescription element adds a feature panel.
 */
using System;
using StaticString = Cyrotor.StaticString;
using System.Xml;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Diagnostics = Cyrotor.Diagnostics;


namespace Cyrotor.Unity.Gui
{
	public class GuiTooltipDescription : IDatatableElement
	{
		public class Offset
		{
			[XmlAttribute]
			public float X { get; set; }
			[XmlAttribute]
			public float Y { get; set; }
		}

		public Offset AnchorOffset { get; set; }

		[XmlIgnore]
		public StaticString Name { get { return this.TooltipClass; } }

		public Offset FreeOffset { get; set; }

		[XmlElement(Type = typeof(GuiPanelFeatureDescription), ElementName = "PanelFeatureDescription")]
		public GuiPanelFeatureDescription[] PanelFeaturesDescriptions { get; set; }

		[XmlAttribute]
		public float Priority { get; set; }

		[XmlIgnore]
		public StaticString TooltipClass { get; private set; }

		[XmlAttribute]
		public string TooltipPrefab { get; set; }


		[XmlAttribute("TooltipClass")]
		public string XmlSerializableTooltipClass { get { return (string)this.TooltipClass; } set { this.TooltipClass = (StaticString)value; } }

	}
}
