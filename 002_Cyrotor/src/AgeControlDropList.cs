/*
 * Drives a drop-down list: it holds separate tables of item texts, images, colors and tooltips,
 * pushes them to its child objects by Unity SendMessage (OnSetItems, OnSetImages, OnSetColors,
 * OnSetItemTooltips, which AgeControlPopup handles), and opens or closes the menu from mouse
 * input. Assigning a non-empty table pushes it to the children, resets the selection to index 0
 * and applies the dirty structure. Opening sends OnOpenMenu with a vertical offset. A clicked row
 * reports back through OnItemClick, whose toggle switch data is matched against the tables to set
 * SelectedItem and call the configured selection method. The static ActiveDropList points at the
 * list whose menu is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class AgeControlDropList : AgeControl
{ 
    #region Data
        /// <summary>
        /// Set by the list that opens its menu, and cleared on close only by that same list, so
        /// another list closing leaves it alone.
        /// </summary>
        public static AgeControlDropList ActiveDropList = null;

        /// <summary>
        /// Target and method for the selection callback. The method is sent with RequireReceiver,
        /// so Unity reports an error if no component on the target has it.
        /// </summary>
        public GameObject OnSelectionObject;
        public string OnSelectionMethod = string.Empty;
        public string OnSelectionData = string.Empty;

        /// <summary>
        /// Each table is indexed by SelectedItem. The arrays are separate, and the selected index
        /// is checked only against each table's length.
        /// </summary>
        [SerializeField]
        private Color[] colorTable;
        [SerializeField]
        private string[] itemTable;
        [SerializeField]
        private Texture2D[] imageTable;
        [SerializeField]
        private string[] tooltipTable;

        [SerializeField]
        private int selectedItem;

        /// <summary>
        /// Hover and On flags. On doubles as the menu-open flag, and the whole value is broadcast
        /// to children through OnUpdateInteraction.
        /// </summary>
        private AgeControlInteractionState interactionState;

        /// <summary>
        /// Scratch holder for the hexadecimal key that AgeUtils.ColorToHexaKey writes for a color;
        /// reused by SelectedItem and OnItemClick.
        /// </summary>
        private string format;
    #endregion

    #region Interface

        public Color[] ColorTable
        {
            get { return colorTable; }
            // The comparison is by reference, so reassigning the same array after editing its
            // elements does nothing. Null or an empty array is stored but leaves the children, the
            // selection and the structure untouched. A non-empty array is pushed before
            // SelectedItem = 0, so the selection messages refer to the rows just built.
            set
            {
                if (colorTable != value)
                {
                    this.colorTable = value;
                    if (this.colorTable != null && this.colorTable.Length > 0)
                    {
                        UpdateDropColors();
                        this.SelectedItem = 0;
                        this.AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }

        public bool Hovered
        {
            get { return interactionState.Hover; }
            private set
            {
                if (interactionState.Hover != value)
                {
                    interactionState.Hover = value;
                }
            }
        }

        public string[] ItemTable
        {
            get { return itemTable; }
            // Same rules as ColorTable: reference comparison, and only a non-empty array is pushed
            // and resets the selection to 0.
            set
            {
                if (itemTable != value)
                {
                    this.itemTable = value;
                    if (this.itemTable != null && this.itemTable.Length > 0)
                    {
                        UpdateDropItems();
                        this.SelectedItem = 0;
                        this.AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }
        public Texture2D[] ImageTable
        {
            get { return imageTable; }
            set
            {
                if (imageTable != value)
                {
                    this.imageTable = value;
                    if (this.imageTable != null && this.imageTable.Length > 0)
                    {
                        UpdateDropImages();
                        this.SelectedItem = 0;
                        this.AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }

        public override bool IsKeyExclusive
        {
            get { return true; }
        }

        /// <summary>
        /// Backed by interactionState.On, so children receiving OnUpdateInteraction see whether the
        /// menu is open.
        /// </summary>
        public bool MenuActive
        {
            get { return interactionState.On; }
            private set
            {
                if (interactionState.On != value)
                {
                    interactionState.On = value;
                }
            }
        }

        public int SelectedItem
        {
            get { return selectedItem; }
            // The index is stored without validation and only upper bounds are checked, so callers
            // must pass a non-negative index.
            set
            {
                this.selectedItem = value;

                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    // Picks the selection key by priority: item text, else image name, else the
                    // color's hex key. These are the same strings AgeControlPopup stores as row
                    // switch data. Example: ItemTable {"A","B"} with index 1 sends OnApplyText and
                    // OnSetSelection with "B".
                    if (ItemTable != null && selectedItem < ItemTable.Length)
                    {
                        childrens[loop].gameObject.SendMessage("OnApplyText", ItemTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                        childrens[loop].gameObject.SendMessage("OnSetSelection", ItemTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    }
                    else if (ImageTable != null && selectedItem < ImageTable.Length)
                    {
                        childrens[loop].gameObject.SendMessage("OnSetSelection", ImageTable[selectedItem].name, SendMessageOptions.DontRequireReceiver);
                    }
                    else if (ColorTable != null && selectedItem < ColorTable.Length)
                    {
                        AgeUtils.ColorToHexaKey(ColorTable[selectedItem], out format);
                        childrens[loop].gameObject.SendMessage("OnApplyColorSpecial", ColorTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                        childrens[loop].gameObject.SendMessage("OnSetSelection", format, SendMessageOptions.DontRequireReceiver);
                    }

                    // Independently of the key chosen above, the selected image and color are also
                    // applied whenever their tables cover the index. A list with both texts and
                    // colors therefore shows both.
                    if (ImageTable != null && selectedItem < ImageTable.Length)
                    {
                        childrens[loop].gameObject.SendMessage("OnApplyImageSpecial", ImageTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    }

                    if (ColorTable != null && selectedItem < ColorTable.Length)
                    {
                        childrens[loop].gameObject.SendMessage("OnApplyColorSpecial", ColorTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    }
                }

                // The tooltip is sent to this object's own components rather than to the children.
                if (TooltipTable != null && selectedItem < TooltipTable.Length)
                {
                    SendMessage("OnSetTooltip", TooltipTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public string[] TooltipTable
        {
            get { return tooltipTable; }
            set
            {
                if (tooltipTable != value)
                {
                    this.tooltipTable = value;
                    if (this.tooltipTable != null && this.tooltipTable.Length > 0)
                    {
                        UpdateItemTooltips();
                    }
                }
            }
        }
    #endregion

    #region AgeControl Collaboration

        public override void MouseEnter(Vector2 cursor)
        {
            // Only a hover transition refreshes the children, so repeated enter calls send
            // nothing.
            if (!this.Hovered)
            {
                this.Hovered = true;
                UpdateDropButton();
            }
            base.MouseEnter(cursor);
        }

        public override void MouseLeave(Vector2 cursor)
        {
            if (this.Hovered)
            {
                this.Hovered = false;
                UpdateDropButton();
            }
            base.MouseLeave(cursor);
        }

        public override void MouseDown(Vector2 cursor)
        {
            // While the menu is open, any press closes it, wherever it lands. Hovered is
            // recomputed from the cursor because the press may fall outside the control. While
            // closed, only a press over the control opens it.
            if (this.MenuActive)
            {
                Rect rect;
                this.AgeTransform.ComputeGlobalPosition(out rect);
                this.Hovered = rect.Contains(cursor);
                this.MenuClose(false);
            }
            else if (this.Hovered)
            {
                this.MenuOpen();
            }
        }

        public override void MouseUp(Vector2 cursor)
        {
            // Only refreshes visuals; opening and closing happen on press.
            UpdateDropButton();
        }

        public override void FocusLoss()
        {
            // Losing focus drops hover and runs a non-instant close, so the menu does not stay
            // open.
            base.FocusLoss();
            this.Hovered = false;
            this.MenuClose(false);
            UpdateDropButton();
        }

        public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
        {
            // Serialized tables edited in the inspector bypass the property setters. In the
            // editor, each render therefore re-pushes the button state and every non-empty table
            // to keep the preview current.
            if (!Application.isPlaying)
            {
                UpdateDropButton();
                if (ItemTable != null && ItemTable.Length > 0)
                {
                    UpdateDropItems();
                }

                if (ImageTable != null && ImageTable.Length > 0)
                {
                    UpdateDropImages();
                }

                if (ColorTable != null && ColorTable.Length > 0)
                {
                    UpdateDropColors();
                }
            }
        }
    #endregion

    #region Internal

        private void MenuOpen()
        {
            if (!this.MenuActive)
            {
                // The count comes from the last non-empty table in the order items, images,
                // colors, so a color table overrides the others. Example: 3 texts and 5 colors
                // give nitems = 5.
                int nitems = 0;
                if (ItemTable != null && ItemTable.Length > 0)
                {
                    nitems = ItemTable.Length;
                }
                if (ImageTable != null && ImageTable.Length > 0)
                {
                    nitems = ImageTable.Length;
                }
                if (ColorTable != null && ColorTable.Length > 0)
                {
                    nitems = ColorTable.Length;
                }

                this.MenuActive = true;
                ActiveDropList = this;

                Rect rect;
                this.AgeTransform.ComputeGlobalPosition(out rect);
                float openingHeight;
                // Opens upward when the list would pass the bottom of the screen, treating y as
                // growing downward. Example: rect.y 600, height 30, nitems 5, Screen.height 700
                // give 600+30+150 = 780 > 700, so the offset is -150. With rect.y 400 the total is
                // 580 and the offset is 30, just below the control.
                if (rect.y + rect.height + nitems * rect.height > Screen.height)
                {
                    openingHeight = -nitems * rect.height;
                }
                else
                {
                    openingHeight = rect.height;
                }

                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    // Every child receives the offset; AgeControlPopup uses it as its Y.
                    childrens[loop].gameObject.SendMessage("OnOpenMenu", openingHeight, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void MenuClose(bool instant)
        {
            // An instant close runs even when the menu is not marked open, so a reset always
            // forces the children to their closed state.
            if (this.MenuActive || instant)
            {
                this.MenuActive = false;
                if (ActiveDropList == this)
                {
                    ActiveDropList = null;
                }

                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    // Children receive the instant flag and choose between snapping shut and
                    // running their close modifiers.
                    childrens[loop].gameObject.SendMessage("OnCloseMenu", instant, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void OnItemClick(GameObject obj)
        {
            // Matches the clicked toggle's OnSwitchData against the table, and the first equal
            // entry wins over duplicates. This branch closes the menu even when nothing matches.
            // That leaves MenuActive false, so the image and color branches below are skipped. In
            // effect, only the first non-empty table in the order items, images, colors is
            // searched.
            if (ItemTable != null && ItemTable.Length > 0)
            {
                AgeControlToggle toggleItem = obj.GetComponent<AgeControlToggle>();
                for (int loop = 0; loop < ItemTable.Length; loop += 1)
                {
                    if (ItemTable[loop] == toggleItem.OnSwitchData)
                    {
                        this.SelectedItem = loop;
                        if (this.OnSelectionObject && !string.IsNullOrEmpty(this.OnSelectionMethod))
                        {
                            // The callback receives this drop list's GameObject, whose
                            // SelectedItem already holds the new index, not the clicked row.
                            this.OnSelectionObject.SendMessage(this.OnSelectionMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                        }
                        break;
                    }
                }

                this.MenuClose(false);
                this.Hovered = false;
                this.UpdateDropButton();
            }

            if (this.MenuActive && ImageTable != null && ImageTable.Length > 0)
            {
                AgeControlToggle toggleItem = obj.GetComponent<AgeControlToggle>();
                for (int loop = 0; loop < ImageTable.Length; loop += 1)
                {
                    if (ImageTable[loop].name == toggleItem.OnSwitchData)
                    {
                        this.SelectedItem = loop;
                        if (this.OnSelectionObject && !string.IsNullOrEmpty(this.OnSelectionMethod))
                        {
                            this.OnSelectionObject.SendMessage(this.OnSelectionMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                        }
                        break;
                    }
                }
                this.MenuClose(false);
            }

            if (this.MenuActive && ColorTable != null && ColorTable.Length > 0)
            {
                AgeControlToggle toggleItem = obj.GetComponent<AgeControlToggle>();
                for (int loop = 0; loop < ColorTable.Length; loop += 1)
                {
                    // Each color is converted to the same hex key that
                    // AgeControlPopup.RefreshColor gave its row as switch data, then compared as a
                    // string.
                    AgeUtils.ColorToHexaKey(ColorTable[loop], out format);
                    if (format == toggleItem.OnSwitchData)
                    {
                        this.SelectedItem = loop;
                        if (this.OnSelectionObject && !string.IsNullOrEmpty(this.OnSelectionMethod))
                        {
                            this.OnSelectionObject.SendMessage(this.OnSelectionMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                        }
                        break;
                    }
                }
                this.MenuClose(false);
            }
        }

        private void OnResetInteraction()
        {
            // Forces a closed, unhovered state at index 0, then re-pushes every non-empty table
            // and the tooltips even if nothing changed.
            this.MenuClose(true);
            this.Hovered = false;
            this.SelectedItem = 0;
            this.UpdateDropButton();
            if (ItemTable != null && ItemTable.Length > 0)
            {
                UpdateDropItems();
            }

            if (ImageTable != null && ImageTable.Length > 0)
            {
                UpdateDropImages();
            }

            if (ColorTable != null && ColorTable.Length > 0)
            {
                UpdateDropColors();
            }

            // Sent even when TooltipTable is null; AgeControlPopup ignores null arrays and ones
            // whose length differs from its row count.
            UpdateItemTooltips();
        }

        private void UpdateDropButton()
        {
            // In play mode the AgeTransform child list is walked; in the editor the Unity
            // Transform children are enumerated instead. The table update methods below follow the
            // same split.
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                foreach (Transform child in this.transform)
                {
                    child.SendMessage("OnUpdateInteraction", interactionState, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void UpdateDropColors()
        {
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetColors", ColorTable, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                foreach (Transform child in this.transform)
                {
                    child.SendMessage("OnSetColors", ColorTable, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void UpdateDropItems()
        {
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetItems", ItemTable, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                foreach (Transform child in this.transform)
                {
                    child.SendMessage("OnSetItems", ItemTable, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void UpdateDropImages()
        {
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetImages", ImageTable, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                foreach (Transform child in this.transform)
                {
                    child.SendMessage("OnSetImages", ImageTable, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void UpdateItemTooltips()
        {
            // Unlike the other tables, tooltips are pushed only in play mode.
            if (Application.isPlaying)
            {
                List<AgeTransform> childrens = this.AgeTransform.GetChildren();
                for (int loop = 0; loop < childrens.Count; loop += 1)
                {
                    childrens[loop].gameObject.SendMessage("OnSetItemTooltips", TooltipTable, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    #endregion
}
