using System.Xml.Serialization;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	/// <summary>
	/// What the interface shows of a named thing: its title and description (localization keys)
	/// and its icon paths by size.
	/// </summary>
	public class GuiElement : IDatatableElement
	{
		public GuiElement()
		{
			this.Icons = new GuiElement.IconTable();
		}

		[XmlAttribute("Name")]
		public StaticString Name { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public GuiElement.IconTable Icons { get; set; }

		/// <summary>
		/// One icon path, as the text of an Icon element with a Size attribute.
		/// </summary>
		public class Icon
		{
			[XmlAttribute("Size")]
			public StaticString Size { get; set; }

			[XmlText]
			public string Path { get; set; }
		}

		/// <summary>
		/// The icons by size; a size with no icon answers null.
		/// </summary>
		public class IconTable
		{
			[XmlElement("Icon")]
			public GuiElement.Icon[] Items { get; set; }

			public string this[StaticString size]
			{
				get
				{
					if (this.Items != null)
					{
						for (int index = 0; index < this.Items.Length; index++)
						{
							if (this.Items[index].Size == size)
							{
								return this.Items[index].Path;
							}
						}
					}

					return null;
				}
			}
		}
	}
}
