/*
 * Tooltip service that builds one tooltip panel per class from the tooltip database when the GUI
 * scene loads, and drops them when it unloads. Each frame, Update compares the control under the
 * cursor with the previous one and turns changes into show or hide requests. A request is stored
 * as a pending operation. A single coroutine counts down its delay, then places, refreshes and
 * records the matching panel. A new request replaces the pending one and restarts the delay, and
 * the shown panel follows the cursor every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StaticString = Cyrotor.StaticString;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Framework.Extensions;
using Cyrotor.Unity.Framework.Modding;

namespace Cyrotor.Unity.Gui
{
	public class GuiTooltipManager : Cyrotor.Unity.Framework.Manager, IService, IGuiTooltipService
	{
		/// <summary>
		/// Pending tooltip request. Timer counts up to TimeBeforeShowInSecond before the panel
		/// appears, and Depth is the source control's Z, used to judge later requests.
		/// </summary>
		private class GuiTooltipOperation
		{
			public StaticString GuiTooltipClass;

			public string Content;

			public object Context;

			public float Timer;

			public Vector2 CursorPosition;

			public AgeTransform Anchor;

			public AgeTooltipAnchorMode AnchorMode;

            public float Depth;
		}
        private Dictionary<StaticString, GuiTooltipPanel> tooltipPerClasses = new Dictionary<StaticString, GuiTooltipPanel>();

		public GameObject GuiTooltipPanelPrefab;

		public string DefaultClass = "Simple";

		public string DefaultContent = string.Empty;

		/// <summary>
		/// Delay before a tooltip appears; at 60 frames per second with scaled time, 0.2 seconds is
		/// about 12 frames.
		/// </summary>
		public float TimeBeforeShowInSecond = 0.2f;

		/// <summary>
		/// When false, the delay advances by real time since AgeManager.LastRealtimeSinceStartup
		/// instead of Time.deltaTime, which follows the time scale.
		/// </summary>
		public bool TimeScaleDependant = true;

		private UnityCoroutine loading;

		private UnityCoroutine doPanelOperation;

		private GuiTooltipPanel currentTooltip;

		/// <summary>
		/// Control under the cursor at the previous Update; with lastContent, its tooltip content
		/// then, this detects both hover changes and content changes.
		/// </summary>
		private AgeTransform lastFocusedControl;

		private GuiTooltipManager.GuiTooltipOperation currentTooltipOperation;

		private string lastContent = string.Empty;

		private IGuiService guiService;

		public override IEnumerator BindServices()
		{
			yield return base.BindServices();
			// Waits until the GUI service is bound, then subscribes to scene state changes and
			// registers itself as the tooltip service.
			yield return this.BindService<IGuiService>(delegate(IGuiService service)
			{
				this.guiService = service;
			});
			this.guiService.GuiSceneStateChange += this.GuiService_GuiSceneStateChange;
			Cyrotor.Unity.Framework.Services.AddService<IGuiTooltipService>(this);
		}

		public void HideTooltip()
		{
			// Clearing the operation also cancels a delayed show, since DoPanelOperationAsync
			// loops only while an operation exists.
			this.currentTooltipOperation = null;

			if (this.currentTooltip != null)
			{
				this.currentTooltip.Hide(false);
				this.currentTooltip = null;
			}
		}

		public void ShowTooltip(StaticString tooltipClass, string content, object context, float depth = 0)
		{
			// Requests made through this overload are placed freely at the cursor, with no anchor.
			this.ShowTooltip(tooltipClass, content, context, AgeManager.Instance.Cursor, null, AgeTooltipAnchorMode.FREE, depth);
		}

		public bool TryGetGuiTooltipByClass(StaticString guiTooltipClass, out GuiTooltipPanel guiTooltip)
		{
			if (this.tooltipPerClasses == null)
			{
				guiTooltip = null;
				return false;
			}
			return this.tooltipPerClasses.TryGetValue(guiTooltipClass, out guiTooltip);
		}

		protected override void Releasing()
		{
			base.Releasing();
			this.guiService.GuiSceneStateChange -= this.GuiService_GuiSceneStateChange;
		}

		protected virtual void Update()
		{
			if (AgeManager.Instance == null)
				return;

			if(this.currentTooltip != null)
			{
                this.currentTooltip.PlacePanel(AgeManager.Instance.Cursor);
            }

			AgeTransform overrolled = AgeManager.Instance.OverrolledTransform;
            
			// Same control as last frame: only a change in its tooltip content re-requests the
			// tooltip; otherwise the frame ends here.
			if (overrolled == lastFocusedControl)
			{
				if (lastFocusedControl != null && lastFocusedControl.AgeTooltip != null && lastFocusedControl.AgeTooltip.Content != lastContent)
					this.TryToShowTooltip(overrolled, true);
				else
					return;
			}

            // Coming from no control, the request goes through the depth check; moving off every
            // control hides the tooltip; moving between controls requests directly.
            if(lastFocusedControl == null)
            {
                this.TryToShowTooltip(overrolled, true);
            }
            else if (overrolled == null)
            {
                this.HideTooltip();
            }
            else
            {
                this.TryToShowTooltip(overrolled, false);
            }

			lastFocusedControl = overrolled;

			if (lastFocusedControl != null && lastFocusedControl.AgeTooltip != null)
				lastContent = lastFocusedControl.AgeTooltip.Content;
		}

		private void TryToShowTooltip(AgeTransform overrolled, bool from3D)
		{
			// With a tooltip shown or pending, the request is honored only if the control's Z is
			// at least the current depth, and then it uses the cursor, no anchor and depth 0. For
			// example, a current depth of 5 and a control Z of 3 change nothing.
			if (from3D && (this.currentTooltip != null || this.currentTooltipOperation != null))
			{
                float lastDepth = this.currentTooltip != null ? this.currentTooltip.TooltipSourceDepth : this.currentTooltipOperation.Depth;
                if (overrolled.Z >= lastDepth)
				{
					if (overrolled.AgeTooltip != null && AgeManager.Instance.MouseCovered && !string.IsNullOrEmpty(overrolled.AgeTooltip.Content))
						this.ShowTooltip((StaticString) overrolled.AgeTooltip.Class, overrolled.AgeTooltip.Content, overrolled.AgeTooltip.ClientData, 0);
					else
						this.HideTooltip();
				}
			}
			else if (overrolled.AgeTooltip != null && !string.IsNullOrEmpty(overrolled.AgeTooltip.Content))
				this.ShowTooltip((StaticString) overrolled.AgeTooltip.Class, overrolled.AgeTooltip.Content, overrolled.AgeTooltip.ClientData, AgeManager.Instance.Cursor, overrolled.AgeTooltip.Anchor, overrolled.AgeTooltip.AnchorMode, overrolled.Z);
			else
				this.HideTooltip();
		}

		private IEnumerator DoPanelOperationAsync()
		{
			// No panel can be found until the panels have finished loading.
			while (this.loading != null)
			{
				yield return null;
			}

			// Keeps running while requests keep arriving, since a new operation can be set during
			// any yield.
			while (this.currentTooltipOperation != null)
			{
				if (this.currentTooltipOperation.Timer < this.TimeBeforeShowInSecond)
				{
					if (this.TimeScaleDependant)
						this.currentTooltipOperation.Timer += Time.deltaTime;
					else
						this.currentTooltipOperation.Timer += Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
					yield return null;
				}
				else
				{
					GuiTooltipPanel guiTooltipPanel;
					if (this.TryGetGuiTooltipByClass(this.currentTooltipOperation.GuiTooltipClass, out guiTooltipPanel))
					{
						guiTooltipPanel.PlacePanel(this.currentTooltipOperation.CursorPosition, this.currentTooltipOperation.Anchor, this.currentTooltipOperation.AnchorMode);
						// A different panel already shown is hidden so that only one tooltip is
						// visible.
						if (this.currentTooltip != null && this.currentTooltip != guiTooltipPanel)
						{	
							this.currentTooltip.Hide(false);
						}					

						guiTooltipPanel.Refresh(new object[]
						{
							this.currentTooltipOperation.Content,
							this.currentTooltipOperation.Context
						});
						this.currentTooltip = guiTooltipPanel;
					}
					else if (this.currentTooltip != null)
					{
						this.currentTooltip.Hide(false);
						this.currentTooltip = null;
					}
					this.currentTooltipOperation = null;
				}
			}
			this.doPanelOperation = null;
		}

		private void GuiService_GuiSceneStateChange(object sender, GuiSceneStateChangedEventArgs e)
		{
			switch (e.NewState)
			{
				case GuiSceneStateChangedEventArgs.GuiSceneState.Unloaded:
					this.UnloadTooltips();
					break;
				case GuiSceneStateChangedEventArgs.GuiSceneState.Loaded:
					this.LoadTooltips();
					break;
			}
		}

		private void LoadTooltips()
		{
			// A reload discards the existing panels first.
			if (this.tooltipPerClasses.Count > 0)
			{
				this.UnloadTooltips();
			}

			if (this.loading == null)
			{
				this.loading = UnityCoroutine.StartCoroutine(this, LoadGuiTooltips(), null);
				if (this.loading.IsFinished)
					this.loading = null;
			}
		}

		private IEnumerator LoadGuiTooltips()
		{
			Cyrotor.Diagnostics.Assert(this.GuiTooltipPanelPrefab != null, "Invalid null tooltip panel prefab.");

			// Waits for the AgeManager instance because the controller is looked up on its object.
			while (AgeManager.Instance == null)
				yield return null;

			GuiTooltipController tooltipController = AgeManager.Instance.GetComponent<GuiTooltipController>();

			if (tooltipController == null)
			{
				Cyrotor.Diagnostics.LogWarning("Cannot find the Tooltip controller in the gui scene.\nNo tooltip will be displayed.");
				yield break;
			}

			if (tooltipController.TooltipRoot == null)
			{
				Cyrotor.Diagnostics.LogWarning("Cannot find the Tooltip root in the tooltip controller.\nNo tooltip will be displayed.");
				yield break;
			}

			IDatabase<GuiTooltipDescription> tooltipDescriptionDatabase = Cyrotor.Unity.Framework.Databases.GetDatabase<GuiTooltipDescription>(false);
			if (tooltipDescriptionDatabase == null)
			{
				Cyrotor.Diagnostics.LogWarning("Cannot find the Tooltip database.\nNo tooltip will be displayed.");
				yield break;
			}

			// rank prefixes each panel's name; for example, the third description with class
			// "Simple" gives "2Tooltip_Simple".
			int rank = 0;
			GameObject customTooltipPrefab = null;
			foreach (GuiTooltipDescription tooltipDescription in tooltipDescriptionDatabase)
			{
				StaticString tooltipClass = tooltipDescription.Name;
				GameObject tooltipPanelGameObject = null;
				if (string.IsNullOrEmpty(tooltipDescription.TooltipPrefab) == false)
				{
					customTooltipPrefab = UnityEngine.Resources.Load(tooltipDescription.TooltipPrefab) as GameObject;
					if (customTooltipPrefab != null)
						tooltipPanelGameObject = UnityEngine.Object.Instantiate(customTooltipPrefab) as GameObject;
					else
						Cyrotor.Diagnostics.Log("Cannot load the custom tooltip ('{0}') prefab at {1}.\nTry to verify the path.", new object[] { tooltipClass, tooltipDescription.TooltipPrefab });
				}
				// Falls back to the shared default prefab when no custom prefab is set or it fails
				// to load.
				if (tooltipPanelGameObject == null)
					tooltipPanelGameObject = UnityEngine.Object.Instantiate(GuiTooltipPanelPrefab) as GameObject;

				GuiTooltipPanel guiTooltipPanel = tooltipPanelGameObject.GetComponent<GuiTooltipPanel>();
				Cyrotor.Diagnostics.Assert(guiTooltipPanel != null, "Invalid null tooltip panel behavior.");
				guiTooltipPanel.SetTooltipDescription(tooltipDescription);
				tooltipPanelGameObject.transform.parent = tooltipController.TooltipRoot.transform;
				tooltipPanelGameObject.name = (rank).ToString() + "Tooltip_" + (string)tooltipClass;
				rank++;
				// Feature prefabs that fail to load, fail to instantiate or lack a GuiPanelFeature
				// are logged and skipped; the tooltip is still registered.
				for (int i = 0; i < tooltipDescription.PanelFeaturesDescriptions.Length; i++)
				{
					GameObject tooltipFeaturePrefab = UnityEngine.Resources.Load(tooltipDescription.PanelFeaturesDescriptions[i].Prefab) as GameObject;
					if (tooltipFeaturePrefab == null)
					{
						Cyrotor.Diagnostics.Log("Cannot load the tooltip ('{0}') feature with prefab: {1}.\nTry to verify the path."
							, tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
						continue;
					}
					GameObject tooltipFeatureGameObject = UnityEngine.Object.Instantiate(tooltipFeaturePrefab) as GameObject;
					if (tooltipFeatureGameObject == null)
					{
						Cyrotor.Diagnostics.Log("Cannot load the tooltip ('{0}') feature with prefab: {1}.\nTry to verify the path."
							, tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
						continue;
					}
					GuiPanelFeature guiTooltipFeature = tooltipFeatureGameObject.GetComponent<GuiPanelFeature>();
					if (guiTooltipFeature == null)
					{
						Cyrotor.Diagnostics.Log("Cannot find the tooltip feature behavior for tooltip ('{0}') with prefab: {1}.\nPlease add the feature behavior on the feature prefab."
							, tooltipClass, tooltipDescription.PanelFeaturesDescriptions[i].Prefab);
						continue;
					}
					guiTooltipFeature.SetFeatureDescription(tooltipDescription.PanelFeaturesDescriptions[i]);
					guiTooltipPanel.AddFeature(guiTooltipFeature);
				}

                // Dictionary.Add throws if two descriptions share a class.
                tooltipPerClasses.Add(tooltipClass, guiTooltipPanel);

                Diagnostics.Log("Initialize tooltip: {0}, Class {1}", guiTooltipPanel.Name, tooltipDescription.Name);

                // Each panel is initialized, loaded and hidden instantly so it starts hidden, and
                // one panel is built per frame.
                guiTooltipPanel.Initialize();
				guiTooltipPanel.Load();
				guiTooltipPanel.Hide(true);
				yield return null;
			}

			// Clearing loading lets DoPanelOperationAsync go on.
			loading = null;
		}

        private void ShowTooltip(StaticString tooltipClass, string content, object context, Vector2 cursorPosition, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth)
        {
            // An empty class falls back to DefaultClass, and empty content with no context falls
            // back to DefaultContent.
            if (StaticString.IsNullOrEmpty(tooltipClass))
                tooltipClass = (StaticString)DefaultClass;

            if (string.IsNullOrEmpty(content) && context == null)
                content = DefaultContent;

            this.SwapTooltipOperation(tooltipClass, content, context, cursorPosition, anchor, anchorMode, depth);
        }

		private void SwapTooltipOperation(StaticString guiTooltipClass, string content, object context, Vector2 cursorPosition, AgeTransform anchor, AgeTooltipAnchorMode anchorMode, float depth)
		{
			// An identical pending request is ignored so its delay keeps running; context is
			// compared with ==, which is reference equality for object.
			if (this.currentTooltipOperation != null && this.currentTooltipOperation.GuiTooltipClass == guiTooltipClass && this.currentTooltipOperation.Content == content && this.currentTooltipOperation.Context == context)
				return;

			// Any other request hides the current tooltip and restarts the delay with a fresh
			// operation.
			this.HideTooltip();

			this.currentTooltipOperation = new GuiTooltipManager.GuiTooltipOperation()
			{
				GuiTooltipClass = guiTooltipClass,
				Content = content,
				Context = context,
				CursorPosition = cursorPosition,
				Anchor = anchor,
				AnchorMode = anchorMode,
                Depth = depth
			};
			// Only one operation coroutine runs at a time; while it runs, it picks up the new
			// operation itself.
			if (doPanelOperation == null && currentTooltipOperation != null)
			{
				doPanelOperation = UnityCoroutine.StartCoroutine(this, this.DoPanelOperationAsync(), null);
				if (doPanelOperation.IsFinished)
					doPanelOperation = null;
			}
		}

		private void UnloadTooltips()
		{
			foreach (KeyValuePair<StaticString, GuiTooltipPanel> pair in this.tooltipPerClasses)
			{
				// Each panel is unloaded before the map is cleared, so LoadTooltips can rebuild
				// them.
				pair.Value.Unload();
			}
			this.tooltipPerClasses.Clear();
		}
	}
}
