/*
 * A GUI element that carries an integer Order, read from an XML element named Order.
 */
using System.Xml.Serialization;
using Cyrotor.Unity.Gui;
public class OrderedGuiElement : GuiElement
{
    [XmlElement("Order")]
    public int Order { get; set; }
}
