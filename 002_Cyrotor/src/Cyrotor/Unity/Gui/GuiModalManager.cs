/*
 * Keeps the open modal panels as a stack in show order; the last one shown is the current modal
 * and receives input first in GuiManager's request chain. Hiding removes a panel from wherever it
 * sits in the stack, not only from the top.
 */
namespace Cyrotor.Unity.Gui {
    using System.Collections.Generic;

    using UnityEngine;

    using Cyrotor;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Gui.Proxies;
    using Cyrotor.Unity.Event;
    using Cyrotor.Unity.Game;

    [Diagnostics.Tag("Gui")]
    public class GuiModalManager {
		protected List<GuiModalPanel> panelStack;

        /// <summary>
        /// Returns null when no modal is open.
        /// </summary>
        public GuiModalPanel CurrentModalPanel {
            get {
                if (this.panelStack.Count > 0) {
                    return this.panelStack[this.panelStack.Count - 1];
                }
                return null;
            }
        }

		public virtual void Init() {
			this.panelStack = new List<GuiModalPanel>();
		}

		public virtual void OnModalShow(GuiModalPanel modalPanel) {
			this.panelStack.Add(modalPanel);
		}

		public virtual void OnModalHide(GuiModalPanel modalPanel) {
			// Removes only the first matching entry, so a panel added twice needs two hides.
			int index = this.panelStack.FindIndex(panel => modalPanel == panel);
			if (index >= 0) {
				this.panelStack.RemoveAt(index);
			}
		}
    }
}
