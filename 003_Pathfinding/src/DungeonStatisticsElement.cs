/*
 * Fills one row of a dungeon statistics list with a title and a formatted value. SetContent finds
 * the GUI element registered under the statistic's name through the GUI service's panel helper. It
 * takes the title from that element and chooses the value format from the element's Description.
 */
using System;
using System.Linq;

using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Cyrotor;

public class DungeonStatisticsElement : MonoBehaviour
{
    [SerializeField]
    private AgePrimitiveLabel statisticsTitle;

    [SerializeField]
    private AgePrimitiveLabel statisticsValue;
    
    public void SetContent(StaticString statName, float value)
    {
        IGuiService guiService = Services.GetService<IGuiService>();
        Diagnostics.Assert(guiService != null);

        IGuiPanelHelper guiPanelHelper = guiService.GuiPanelHelper;
        Diagnostics.Assert(guiPanelHelper != null);

        GuiElement guiElement = null;
        guiPanelHelper.TryGetGuiElement(statName, out guiElement);
        Diagnostics.Assert(guiElement != null);
        
        this.statisticsTitle.Text = guiElement.Title;

        // With no description, the value is shown rounded, so 12.6 shows as 13.
        if (string.IsNullOrEmpty(guiElement.Description))
        {
            this.statisticsValue.Text = Mathf.RoundToInt(value).ToString();
        }
        else
        {
            string description = AgeLocalizer.Instance.LocalizeString(guiElement.Description);
            // A localized description that contains $Value works as a template, and the rounded
            // value is put in its place.
            if (description.Contains("$Value"))
            {
                this.statisticsValue.Text = description.Replace("$Value", Mathf.RoundToInt(value).ToString());
            }
            else if (guiElement.Description.StartsWith("FORMAT/TIME"))
            {
                TimeSpan time = TimeSpan.FromSeconds(Mathf.RoundToInt(value));
                this.statisticsValue.Text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
            }
        }
    }
}
