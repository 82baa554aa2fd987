/*
 * Singleton GUI panel holding a serialized message label.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class DebugPanel : SingletonGuiPanel
{
	[SerializeField]
	private AgePrimitiveLabel messageLabel;

	private void Update()
	{
	}
}
