using System.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// A named engine curve, kept in a database; its XML entry holds the keys as Key elements.
	/// </summary>
	public class AnimationCurve : IDatatableElement
	{
		private readonly UnityEngine.AnimationCurve curve;

		public AnimationCurve(StaticString name, Keyframe[] keys)
		{
			this.Name = name;
			this.curve = new UnityEngine.AnimationCurve(keys);
		}

		private AnimationCurve()
		{
			this.curve = new UnityEngine.AnimationCurve();
		}

		[XmlElement("Key")]
		public Keyframe[] Keys
		{
			get { return this.curve.keys; }
			private set { this.curve.keys = value; }
		}

		[XmlIgnore]
		public StaticString Name
		{
			get;
			private set;
		}

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get { return this.Name; }
			private set { this.Name = value; }
		}

		public float Evaluate(float time)
		{
			return this.curve.Evaluate(time);
		}
	}
}
