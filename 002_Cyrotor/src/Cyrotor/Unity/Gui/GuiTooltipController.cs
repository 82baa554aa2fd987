/*
 * Component on the AgeManager's object whose TooltipRoot becomes the parent of every created
 * tooltip panel.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	public class GuiTooltipController : MonoBehaviour
	{
		public AgeTransform TooltipRoot;
	}
}
