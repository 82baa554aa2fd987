using System;

/// <summary>
/// The folder a script is filed under in the editor, such as "Gui/Screen".
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ScriptPathAttribute : Attribute
{
	public ScriptPathAttribute(string path)
	{
	}
}
