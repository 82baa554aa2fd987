/*
 * Builds a tooltip out of feature panels. AddFeature keeps the features sorted by ascending
 * Priority and parents them under FeaturesTable, and each lifecycle step of the panel (initialize,
 * load, show, hide, unload) is passed on to every feature in list order. Showing waits until every
 * feature reports IsVisible, stacks the features top to bottom and resizes the panel to fit them
 * plus the table's margins; only then is the panel placed. Placement puts the panel beside the
 * cursor or beside an anchor rectangle and clamps it inside the screen. The last anchor and mode
 * are remembered, so later cursor-only placements keep the same side.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
    [Diagnostics.Tag("Gui")]
    public class GuiTooltipPanel : GuiPanel
    {
        #region Constants

        /// <summary>
        /// Set in OnLoad as the Duration of each AgeModifier found on the panel's transform.
        /// </summary>
        public const float FadeDuration = 0.2f;

        /// <summary>
        /// Depth given to the panel's transform in OnLoad, replacing whatever Z it had before.
        /// </summary>
        public const float DefaultZ = 0.99f;

        #endregion

        #region Variables

        /// <summary>
        /// Added to the cursor position in free placement. With the default (10, 10), a cursor at
        /// (300, 200) puts the panel's corner at (310, 210).
        /// </summary>
        public UnityEngine.Vector2 FreeOffset = new UnityEngine.Vector2(10.0f, 10.0f);

        /// <summary>
        /// Gap between the panel and the anchor rectangle: x is used by the left and right modes, y
        /// by the top and bottom modes.
        /// </summary>
        public UnityEngine.Vector2 AnchorOffset = new UnityEngine.Vector2(10.0f, 10.0f);

        /// <summary>
        /// Vertical gap OnShow inserts between consecutive features when it stacks them.
        /// </summary>
        public float FeatureVerticalSpacing = 2.0f;

        /// <summary>
        /// Parent transform of every feature. Its pixel margins are added around the stacked
        /// features when the panel is resized.
        /// </summary>
        public AgeTransform FeaturesTable;

        /// <summary>
        /// AddFeature keeps this list sorted by ascending Priority, and that order is the
        /// top-to-bottom order of the layout in OnShow.
        /// </summary>
        private List<GuiPanelFeature> panelFeatures = new List<GuiPanelFeature>();

        /// <summary>
        /// Set on every three-argument PlacePanel call and reused by the cursor-only overload. It
        /// stays null until the first such call, which means free placement.
        /// </summary>
        private AgeTransform lastAnchor;

        private AgeTooltipAnchorMode lastAnchorMode;

        #endregion

        #region Properties

        public StaticString TooltipClass { get; set; }

        public float TooltipSourceDepth { get; set; }

        #endregion

        #region Methods

        public void AddFeature(GuiPanelFeature tooltipFeature)
        {
            // The comparer orders by Priority only. A negative result is taken as the bitwise
            // complement of the insertion point, the usual BinarySearch convention.
            int index = panelFeatures.BinarySearch<GuiPanelFeature, GuiPanelFeature>(tooltipFeature, (left, right) => left.Priority.CompareTo(right.Priority));
            if (index < 0)
            {
                index = ~index;
            }
            else
            {
                // Bump the new feature past the features with the same priority to make sure all are displayed
                while (index < panelFeatures.Count && panelFeatures[index].Priority == tooltipFeature.Priority)
                {
                    // Example: with priorities 1, 2, 3 and a new feature of priority 2, the search
                    // hits index 1. The new Priority becomes 2.001, index moves to 2, where
                    // priority 3 stops the loop, and the feature goes between 2 and 3. The
                    // caller's feature object keeps the raised Priority.
                    tooltipFeature.Priority += 0.001f;
                    index++;
                }
            }

            // Add it (ordered by priority) to make the look-up easier when activating the tooltip
            panelFeatures.Insert(index, tooltipFeature);

            // Inject features into UI hierarchy
            tooltipFeature.name = index + tooltipFeature.InternalName;
            // Parenting under FeaturesTable places the feature inside the tooltip's hierarchy and
            // inside the table's margins.
            tooltipFeature.transform.parent = this.FeaturesTable.transform;
        }


        public virtual void PlacePanel(UnityEngine.Vector2 cursor)
        {
            // Replays the last anchor and mode. Before any anchored call lastAnchor is null, so
            // this falls into free placement beside the cursor.
            this.PlacePanel(cursor, this.lastAnchor, this.lastAnchorMode);
        }

        /// <summary>
        /// Reads the panel's current Width and Height, so it must run after the size is set; OnShow
        /// calls it last. Modes are named first by the anchor side the panel sits on, then by
        /// alignment along that side. The FREE variants center the panel on the cursor along that
        /// side instead of aligning it to the anchor.
        /// </summary>
        public virtual void PlacePanel(UnityEngine.Vector2 cursor, AgeTransform anchor, AgeTooltipAnchorMode anchorMode)
        {
            // Stored before any branching, so even a null anchor or FREE mode is remembered for
            // the next cursor-only call.
            this.lastAnchor = anchor;
            this.lastAnchorMode = anchorMode;

            if (anchor == null || anchorMode == AgeTooltipAnchorMode.FREE)
            {
                this.AgeTransform.X = cursor.x + FreeOffset.x;
                this.AgeTransform.Y = cursor.y + FreeOffset.y;
            }
            else
            {
                UnityEngine.Rect globalRect;
                // Top modes end the panel AnchorOffset.y before the anchor's y. Bottom modes start
                // it AnchorOffset.y past the anchor's y plus height.
                anchor.ComputeGlobalPosition(out globalRect);

                if (anchorMode == AgeTooltipAnchorMode.TOP_FREE)
                {
                    this.AgeTransform.X = cursor.x - 0.5f * this.AgeTransform.Width;
                    this.AgeTransform.Y = globalRect.y - this.AgeTransform.Height - this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.TOP_LEFT)
                {
                    this.AgeTransform.X = globalRect.x;
                    this.AgeTransform.Y = globalRect.y - this.AgeTransform.Height - this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.TOP_CENTER)
                {
                    // Example: anchor x 100, width 50, y 300; panel 80 by 40; AnchorOffset.y 10.
                    // Then X = 100 + 0.5 * (50 - 80) = 85 and Y = 300 - 40 - 10 = 250.
                    this.AgeTransform.X = globalRect.x + 0.5f * (globalRect.width - this.AgeTransform.Width);
                    this.AgeTransform.Y = globalRect.y - this.AgeTransform.Height - this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.TOP_RIGHT)
                {
                    this.AgeTransform.X = globalRect.x + (globalRect.width - this.AgeTransform.Width);
                    this.AgeTransform.Y = globalRect.y - this.AgeTransform.Height - this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_FREE)
                {
                    this.AgeTransform.X = cursor.x - 0.5f * this.AgeTransform.Width;
                    this.AgeTransform.Y = globalRect.y + globalRect.height + this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_LEFT)
                {
                    this.AgeTransform.X = globalRect.x;
                    this.AgeTransform.Y = globalRect.y + globalRect.height + this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_CENTER)
                {
                    this.AgeTransform.X = globalRect.x + 0.5f * (globalRect.width - this.AgeTransform.Width);
                    this.AgeTransform.Y = globalRect.y + globalRect.height + this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.BOTTOM_RIGHT)
                {
                    this.AgeTransform.X = globalRect.x + (globalRect.width - this.AgeTransform.Width);
                    this.AgeTransform.Y = globalRect.y + globalRect.height + this.AnchorOffset.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.LEFT_FREE)
                {
                    // Left modes end the panel AnchorOffset.x before the anchor's x. Right modes
                    // start it AnchorOffset.x past the anchor's right edge.
                    this.AgeTransform.X = globalRect.x - this.AgeTransform.Width - this.AnchorOffset.x;
                    this.AgeTransform.Y = cursor.y - 0.5f * this.AgeTransform.Height;
                }
                else if (anchorMode == AgeTooltipAnchorMode.LEFT_TOP)
                {
                    this.AgeTransform.X = globalRect.x - this.AgeTransform.Width - this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.LEFT_CENTER)
                {
                    this.AgeTransform.X = globalRect.x - this.AgeTransform.Width - this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y + 0.5f * (globalRect.height - this.AgeTransform.Height);
                }
                else if (anchorMode == AgeTooltipAnchorMode.LEFT_BOTTOM)
                {
                    this.AgeTransform.X = globalRect.x - this.AgeTransform.Width - this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y + (globalRect.height - this.AgeTransform.Height);
                }
                else if (anchorMode == AgeTooltipAnchorMode.RIGHT_FREE)
                {
                    this.AgeTransform.X = globalRect.x + globalRect.width + this.AnchorOffset.x;
                    this.AgeTransform.Y = cursor.y - 0.5f * this.AgeTransform.Height;
                }
                else if (anchorMode == AgeTooltipAnchorMode.RIGHT_TOP)
                {
                    this.AgeTransform.X = globalRect.x + globalRect.width + this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y;
                }
                else if (anchorMode == AgeTooltipAnchorMode.RIGHT_CENTER)
                {
                    this.AgeTransform.X = globalRect.x + globalRect.width + this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y + 0.5f * (globalRect.height - this.AgeTransform.Height);
                }
                else if (anchorMode == AgeTooltipAnchorMode.RIGHT_BOTTOM)
                {
                    this.AgeTransform.X = globalRect.x + globalRect.width + this.AnchorOffset.x;
                    this.AgeTransform.Y = globalRect.y + (globalRect.height - this.AgeTransform.Height);
                }
            }

            // Clamping runs after every branch, including a mode that matched none of them and so
            // kept the previous position. For a panel wider than the screen, the right-edge check
            // runs last and leaves X negative; the same holds for Y and Height.
            if (this.AgeTransform.X < 0.0f)
            {
                this.AgeTransform.X = 0.0f;
            }

            if (this.AgeTransform.X + this.AgeTransform.Width > UnityEngine.Screen.width)
            {
                this.AgeTransform.X = UnityEngine.Screen.width - this.AgeTransform.Width;
            }

            if (this.AgeTransform.Y < 0.0f)
            {
                this.AgeTransform.Y = 0.0f;
            }

            if (this.AgeTransform.Y + this.AgeTransform.Height > UnityEngine.Screen.height)
            {
                this.AgeTransform.Y = UnityEngine.Screen.height - this.AgeTransform.Height;
            }
        }

        public void SetTooltipDescription(GuiTooltipDescription tooltipDescription)
        {
            // Only offsets present in the description replace the current ones. A missing offset
            // keeps its previous value, not the default.
            if (tooltipDescription.FreeOffset != null)
            {
                this.FreeOffset = new UnityEngine.Vector2(tooltipDescription.FreeOffset.X, tooltipDescription.FreeOffset.Y);
            }

            if (tooltipDescription.AnchorOffset != null)
            {
                this.AnchorOffset = new UnityEngine.Vector2(tooltipDescription.AnchorOffset.X, tooltipDescription.AnchorOffset.Y);
            }
        }

        #endregion

        #region AgeController_v2 implementation

        protected override IEnumerator OnHide(bool instant)
        {
            // The panel's own hide runs to completion before any feature is told to hide.
            yield return base.OnHide(instant);

            for (int i = 0; i < panelFeatures.Count; i++)
            {
                panelFeatures[i].Hide(instant);
            }
        }

        protected override IEnumerator OnInitialize()
        {
            // The panel's transform is set up before the features, and the base initialization
            // runs after both.
            this.AgeTransform.Init();

            for (int i = 0; i < panelFeatures.Count; i++)
            {
                panelFeatures[i].Initialize();
            }

            yield return base.OnInitialize();
        }

        protected override IEnumerator OnLoad()
        {
            this.AgeTransform.Z = DefaultZ;

            // Only modifiers already attached at load get the fade duration.
            if (this.AgeTransform.HasModifiers == true)
            {
                AgeModifier[] modifiers = this.AgeTransform.GetComponents<AgeModifier>();
                for (int i = 0; i < modifiers.Length; i++)
                {
                    modifiers[i].Duration = FadeDuration;
                }
            }

            for (int i = 0; i < panelFeatures.Count; i++)
            {
                panelFeatures[i].Load();
            }

            yield return base.OnLoad();
        }

        protected override IEnumerator OnShow(params object[] parameters)
        {
            for (int i = 0; i < panelFeatures.Count; i++)
            {
                // Every feature receives the same parameters that were passed to the panel.
                panelFeatures[i].Show(parameters);
            }

            // Wait until all features are visible.

            bool visible = true;

            do
            {
                // Yielding first means at least one frame passes, even when every feature is
                // already visible or the list is empty.
                yield return null;

                visible = true;
                for (int i = 0; i < panelFeatures.Count; i++)
                {
                    visible &= panelFeatures[i].IsVisible;
                }
            }
            while (!visible);

            // Layout the features and adjust the panel size.

            float maxWidth = 0.0f;
            float y = 0.0f;

            for (int i = 0; i < panelFeatures.Count; i++)
            {
                AgeTransform panelTransform = panelFeatures[i].GetComponent<AgeTransform>();
                if (panelTransform.Width > maxWidth)
                {
                    maxWidth = panelTransform.Width;
                }

                // Position features vertically
                panelTransform.Y = y;
                // Example: feature heights 20 and 30 with spacing 2 give Y = 0 and 22, and y ends
                // at 54, which the step below trims to 52.
                y += panelTransform.Height + FeatureVerticalSpacing;
            }

            // Remove the extra vertical space we added after the last element
            y -= FeatureVerticalSpacing;

            // Add Margin[Top|Bottom|Left|Right]
            this.AgeTransform.Height = y + this.FeaturesTable.PixelMarginTop + this.FeaturesTable.PixelMarginBottom;
            // Example: feature widths 120 and 90 with left and right margins of 5 give a panel
            // width of 130. Every feature is then widened to 120.
            this.AgeTransform.Width = maxWidth + this.FeaturesTable.PixelMarginLeft + this.FeaturesTable.PixelMarginRight;

            // Give all the panel features the same width
            for (int i = 0; i < panelFeatures.Count; i++)
            {
                panelFeatures[i].GetComponent<AgeTransform>().Width = maxWidth;
            }

            // Place the panel now that we know its actual size
            PlacePanel(AgeManager.Instance.Cursor);

            // The base show starts only after layout and placement are done.
            yield return base.OnShow(parameters);
        }

        protected override void OnUnload()
        {
            for (int i = 0; i < this.panelFeatures.Count; i++)
            {
                this.panelFeatures[i].Unload();
            }
            // After clearing, features must be added again with AddFeature before the next load,
            // because the lifecycle methods reach only features still in the list.
            this.panelFeatures.Clear();

            base.OnUnload();
        }

        #endregion
    }
}
