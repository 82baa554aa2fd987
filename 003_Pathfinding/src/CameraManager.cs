/*
 * Declares an empty serializable subclass of the framework camera manager, so all its behaviour
 * comes from the base class.
 */
using System;
using System.Security.Cryptography;
using Cyrotor;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.Design;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Gui;

[System.Serializable]
public class CameraManager : Cyrotor.Unity.View.CameraManager
{
}
