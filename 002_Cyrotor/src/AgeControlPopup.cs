/*
 * Acts as the pop-up part of a drop list. It responds to messages from a parent such as
 * AgeControlDropList to open at a given vertical offset, to close instantly or animated, and to
 * rebuild its rows from texts, images or colors. A rebuild clones the first child row for each
 * entry and stamps each row with a switch data key (text, image name or color hex key), which the
 * drop list later matches on click. Row heights are summed so the opening position modifier ends
 * at the full list height. Tooltips and selection keys are forwarded to the rows.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AgeControlPopup : AgeControl
{
    #region Data
        /// <summary>
        /// Optional position modifier on the same object; when present, its EndHeight is set to the
        /// built list height.
        /// </summary>
        private AgeModifierPosition ageModifierPosition;

        /// <summary>
        /// Scratch holder for the color hex key written by AgeUtils.ColorToHexaKey in RefreshColor.
        /// </summary>
        private string format = string.Empty;
    #endregion

    #region AgeControl Collaboration

        protected override void Awake()
        {
            base.Awake();
            this.ageModifierPosition = base.GetComponent<AgeModifierPosition>();
        }

        private void OnOpenMenu(float y)
        {
            // Places the popup at the offset the drop list computed: its own height to open below,
            // or a negative value to open upward.
            this.AgeTransform.Y = y;
            this.AgeTransform.Enable = true;
            this.AgeTransform.Z = 0.99f;

            List<AgeTransform> childrens = this.AgeTransform.GetChildren();
            for (int loop = 0; loop < childrens.Count; loop += 1)
            {
                // Every row is reset and sent OnDontPropagateInteraction on each opening, so hover
                // or press state left over from the last opening is cleared.
                childrens[loop].gameObject.SendMessage("OnResetInteraction", SendMessageOptions.DontRequireReceiver);
                childrens[loop].gameObject.SendMessage("OnDontPropagateInteraction", SendMessageOptions.DontRequireReceiver);
            }

            this.AgeTransform.StartAllModifiers(true, false);
        }

        private void OnCloseMenu(bool instant)
        {
            // An instant close resets the modifiers and hides the popup through alpha 0 without
            // disabling it. Otherwise the modifiers are started with false and the transform is
            // disabled.
            if (instant)
            {
                this.AgeTransform.ResetAllModifiers(true, false);
                this.AgeTransform.Alpha = 0f;
            }
            else
            {
                this.AgeTransform.StartAllModifiers(false, false);
                this.AgeTransform.Enable = false;
            }
        }

        private void OnSetColors(Color[] colors)
        {
            // Runs only in play mode, with table arrangement on, and with at least one existing
            // child, which ReserveChildren uses as the template row.
            if (Application.isPlaying && colors != null && colors.Length > 0
                && this.AgeTransform.TableArrangement && this.AgeTransform.GetChildren().Count > 0)
            {
                // Height starts at 0 and each RefreshColor call adds its row's height, so 4 rows
                // of 20 end at 80.
                this.AgeTransform.Height = 0;

                bool ccHighDef = AgeUtils.HighDefinition;
                // HighDefinition is switched off only around ReserveChildren and then restored, so
                // other code sees the global flag unchanged.
                AgeUtils.HighDefinition = false;
                this.AgeTransform.ReserveChildren(colors.Length, this.AgeTransform.GetChildren()[0].transform, "Item");
                AgeUtils.HighDefinition = ccHighDef;

                AgeTransform.RefreshTableItem<Color> refreshDelegate = RefreshColor;
                this.AgeTransform.RefreshChildrenArray<Color>(colors, refreshDelegate, true, false);

                if (this.ageModifierPosition != null)
                {
                    this.ageModifierPosition.EndHeight = this.AgeTransform.Height;
                }
            }
        }

        private void OnSetItems(string[] items)
        {
            // Same steps as OnSetColors, for text rows built by RefreshItem.
            if (Application.isPlaying && items != null && items.Length > 0
                && this.AgeTransform.TableArrangement && this.AgeTransform.GetChildren().Count > 0)
            {
                this.AgeTransform.Height = 0;

                bool ccHighDef = AgeUtils.HighDefinition;
                AgeUtils.HighDefinition = false;
                this.AgeTransform.ReserveChildren(items.Length, this.AgeTransform.GetChildren()[0].transform, "Item");
                AgeUtils.HighDefinition = ccHighDef;

                AgeTransform.RefreshTableItem<string> refreshDelegate = RefreshItem;
                this.AgeTransform.RefreshChildrenArray<string>(items, refreshDelegate, true, false);

                if (this.ageModifierPosition != null)
                {
                    this.ageModifierPosition.EndHeight = this.AgeTransform.Height;
                }
            }
        }

        private void OnSetImages(Texture2D[] images)
        {
            // Same steps as OnSetColors, for image rows built by RefreshImage.
            if (Application.isPlaying && images != null && images.Length > 0
                && this.AgeTransform.TableArrangement && this.AgeTransform.GetChildren().Count > 0)
            {
                this.AgeTransform.Height = 0;


                bool ccHighDef = AgeUtils.HighDefinition;
                AgeUtils.HighDefinition = false;
                this.AgeTransform.ReserveChildren(images.Length, this.AgeTransform.GetChildren()[0].transform, "Item");
                AgeUtils.HighDefinition = ccHighDef;

                AgeTransform.RefreshTableItem<Texture2D> refreshDelegate = RefreshImage;
                this.AgeTransform.RefreshChildrenArray<Texture2D>(images, refreshDelegate, true, false);

                if (this.ageModifierPosition != null)
                {
                    this.ageModifierPosition.EndHeight = this.AgeTransform.Height;
                }
            }
        }

        private void OnSetItemTooltips(string[] tooltips)
        {
            // Tooltips apply only when the row count equals the tooltip count, so they must arrive
            // after the rows are built. Tooltip i goes to row i.
            if (Application.isPlaying && tooltips != null && tooltips.Length > 0
                && this.AgeTransform.GetChildren().Count == tooltips.Length)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetTooltip", tooltips[loop], SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void OnSetSelection(string item)
        {
            // Forwards the drop list's selection key to every row.
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetSelection", item, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void RefreshColor(AgeTransform tableitem, Color color, int index)
        {
            // The hex key becomes the row's switch data, the same string AgeControlDropList
            // computes for a color when matching a click.
            AgeUtils.ColorToHexaKey(color, out format);
            tableitem.gameObject.SendMessage("OnApplySwitchData", format, SendMessageOptions.DontRequireReceiver);
            tableitem.gameObject.SendMessage("OnApplyColorSpecialHierarchical", color, SendMessageOptions.DontRequireReceiver);

            this.AgeTransform.Height += tableitem.Height;
        }

        private void RefreshItem(AgeTransform tableitem, string itemText, int index)
        {
            // The text is both the switch data and the shown label, so two equal texts match the
            // first of them in the drop list.
            tableitem.gameObject.SendMessage("OnApplySwitchData", itemText, SendMessageOptions.DontRequireReceiver);
            tableitem.gameObject.SendMessage("OnApplyTextHierarchical", itemText, SendMessageOptions.DontRequireReceiver);

            this.AgeTransform.Height += tableitem.Height;
        }

        private void RefreshImage(AgeTransform tableitem, Texture2D image, int index)
        {
            // Image rows are keyed by texture name. If two images share a name, the drop list
            // matches the first one.
            tableitem.gameObject.SendMessage("OnApplySwitchData", image.name, SendMessageOptions.DontRequireReceiver);
            tableitem.gameObject.SendMessage("OnApplyImageSpecialHierarchical", image, SendMessageOptions.DontRequireReceiver);

            this.AgeTransform.Height += tableitem.Height;
        }
    #endregion
}
