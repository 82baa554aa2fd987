/*
 * Modal panel that registers with the shared GuiModalManager after its show completes and
 * unregisters before its hide runs. A cancel request always hides it and is reported as handled,
 * so the chain stops there.
 */
namespace Cyrotor.Unity.Gui {
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;

    [Diagnostics.Tag("Gui")]
    public class GuiModalPanel : GuiPanel {
		public static GuiModalManager GuiModalManager;

		public override bool HandleCancelRequest() {
			this.Hide(false);

			return true;
		}

		protected override IEnumerator OnShow(params object[] parameters) {
			yield return base.OnShow(parameters);

			if (GuiModalPanel.GuiModalManager != null) {
				GuiModalPanel.GuiModalManager.OnModalShow(this);
			}
        }

		protected override IEnumerator OnHide(bool instant) {
			if (GuiModalPanel.GuiModalManager != null) {
				GuiModalPanel.GuiModalManager.OnModalHide(this);
			}

			yield return base.OnHide(instant);
        }
    }
}
