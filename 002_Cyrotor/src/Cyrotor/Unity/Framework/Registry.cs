using System.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Values kept by path ("Options/Audio/MasterVolume") as nested elements of an XML file, which
	/// is read when the registry is made and written each time a value is set. A path the user's
	/// file does not hold is read from the game's defaults, Public/Registry.xml.
	/// </summary>
	public class Registry
	{
		private readonly string filePath;
		private readonly XmlDocument document = new XmlDocument();
		private readonly XmlDocument defaults = new XmlDocument();

		public Registry(string filePath)
		{
			this.filePath = filePath;
			if (System.IO.File.Exists(filePath))
			{
				this.document.Load(filePath);
			}
			else
			{
				this.document.AppendChild(this.document.CreateElement("Registry"));
			}
			string defaultsPath = Path.GetFullPath("Public/Registry.xml");
			if (System.IO.File.Exists(defaultsPath))
			{
				this.defaults.Load(defaultsPath);
			}
		}

		/// <summary>
		/// The text at the path, or an empty string when nothing is set there.
		/// </summary>
		public string GetValue(StaticString path)
		{
			return this.GetValue<string>(path, string.Empty);
		}

		public T GetValue<T>(StaticString path)
		{
			return this.GetValue<T>(path, default(T));
		}

		public T GetValue<T>(StaticString path, T defaultValue)
		{
			XmlNode node = this.document.DocumentElement.SelectSingleNode(path.ToString());
			if (node == null && this.defaults.DocumentElement != null)
			{
				node = this.defaults.DocumentElement.SelectSingleNode(path.ToString());
			}
			if (node == null)
			{
				return defaultValue;
			}
			return (T)XmlSerializer.ConvertFromString(node.InnerText, typeof(T));
		}

		public void SetValue(StaticString path, string value)
		{
			this.SetValue<string>(path, value);
		}

		public void SetValue<T>(StaticString path, T value)
		{
			XmlNode node = this.document.DocumentElement;
			foreach (string name in path.ToString().Split('/'))
			{
				XmlNode child = node.SelectSingleNode(name);
				if (child == null)
				{
					child = node.AppendChild(this.document.CreateElement(name));
				}
				node = child;
			}
			node.InnerText = XmlSerializer.ConvertToString(value);
			this.document.Save(this.filePath);
		}
	}
}
