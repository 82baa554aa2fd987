/*
 * A panel meant to sit inside another panel. Show stores the first parameter as content and the
 * second as context before the base show, and Hide clears both. The XML elements of a feature
 * description are handed one by one to DeserializeFeatureDescription for subclasses to read.
 */
using System.Xml;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework.Modding;
using Diagnostics = Cyrotor.Diagnostics;
using StaticString = Cyrotor.StaticString;

namespace Cyrotor.Unity.Gui
{
	public class GuiPanelFeature : GuiPanel
	{
		protected string content;
		protected object context;

		public float Priority { get; set; }

		public virtual StaticString InternalName { get; protected set; }

		public override void Hide(bool instant = false)
		{
			this.content = null;
			this.context = null;
			base.Hide(instant);
		}

		public override void Show(params object[] parameters)
		{
			// Show needs at least two parameters; a first parameter that is not a string yields
			// null content.
			this.content = parameters[0] as string;
			this.context = parameters[1];

			base.Show(parameters);
		}

		internal void SetFeatureDescription(GuiPanelFeatureDescription panelFeatureDescription)
		{
			if (panelFeatureDescription == null || panelFeatureDescription.Data == null)
				return;
			for (int i = 0; i < panelFeatureDescription.Data.Length; i++)
				this.DeserializeFeatureDescription(panelFeatureDescription.Data[i]);
		}

		protected override void Awake()
		{
			base.Awake();
			// Reverses the true that GuiPanel.Awake sets.
			if (this.AgeTransform != null)
				this.AgeTransform.StartNewMesh = false;
		}

		protected virtual void DeserializeFeatureDescription(XmlElement featureDescription)
		{ }
	}
}
