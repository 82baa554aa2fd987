/*
 * An empty serializable subclass of the framework view manager, tagged View for diagnostics; all
 * of its behaviour is inherited.
 */
using System;
using Cyrotor;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Game;

[System.Serializable]
[Diagnostics.Tag("View")]
public class ViewManager : Cyrotor.Unity.View.ViewManager
{
}
