using System.Xml.Serialization;

using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Base class for database elements whose name is serialized as an xml attribute
/// </summary>
public abstract class DatatableElement : IDatatableElement
{
  [XmlIgnore]
  public virtual StaticString Name { get; protected set; }

  /// <summary>
  /// Exposes Name as a plain string for the xml "Name" attribute, since StaticString itself is not
  /// serialized.
  /// </summary>
  [XmlAttribute("Name")]
  public string XmlSerializableName
  {
    get { return (string)Name; }
    set { Name = (StaticString)value; }
  }
}
