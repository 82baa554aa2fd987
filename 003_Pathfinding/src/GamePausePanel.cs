/*
 * Singleton pause panel with no behaviour beyond SingletonGuiPanel's.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;

public class GamePausePanel : SingletonGuiPanel
{

}
