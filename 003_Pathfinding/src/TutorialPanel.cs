/*
 * Paged tutorial overlay. StartTutorial turns off edge scrolling, goes to the first page and shows
 * the panel after an optional delay; skip or play hides it and turns edge scrolling back on.
 * currentPageIndex picks the one visible page, and each page change updates the page label and the
 * previous, next and play buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Cyrotor;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Framework;

[ScriptPath("Gui/Panel")]
public class TutorialPanel : SingletonGuiPanel
{
    [SerializeField]
    private TutorialPagePanel[] pages;

    [SerializeField]
    private AgeControlButton previousButton;

    [SerializeField]
    private AgeControlButton nextButton;

    [SerializeField]
    private AgeControlButton skipButton;

    [SerializeField]
    private AgeControlButton playButton;

    [SerializeField]
    private AgePrimitiveLabel pageLabel;

    private int currentPageIndex;

    protected override IEnumerator OnLoad()
    {
        yield return base.OnLoad();

        DynamicTextureAutoLoader[] dynamicTextureLoaders = GetComponentsInChildren<DynamicTextureAutoLoader>();
        foreach(var dynamicTextureLoader in dynamicTextureLoaders)
        {
            dynamicTextureLoader.AutoLoad();
        }
    }

    public void StartTutorial(float delay = 0)
    {
        Services.GetService<IInputService>().EdgeScrollingEnabled = false;
        currentPageIndex = 0;
        UpdatePagesDisplay();
        GetComponent<AgeModifierAlpha>().StartDelay = delay;
        Show();
    }

    private void StopTutorial()
    {
        Services.GetService<IInputService>().EdgeScrollingEnabled = true;
        Hide();
    }

    private void UpdatePagesDisplay()
    {
        // Other pages are hidden instantly, while the current page is shown normally.
        for (int i = 0; i < pages.Length; i++)
        {
            if (i == currentPageIndex)
            {
                pages[i].Show();
            }
            else
            {
                pages[i].Hide(true);
            }
        }

        // The label is one-based, so index 0 of 5 pages reads '1/5'. Next shows on every page but
        // the last, and play only on the last; with a single page, previous and next are hidden
        // and play is shown.
        pageLabel.Text = (currentPageIndex+1) + "/" + pages.Length;
        previousButton.AgeTransform.Visible = currentPageIndex > 0;
        nextButton.AgeTransform.Visible = currentPageIndex < pages.Length-1;
        playButton.AgeTransform.Visible = currentPageIndex >= pages.Length - 1;
    }

    private void OnNextButtonClick()
    {
        // Keeps the index between 0 and pages.Length - 1; a click past either end is logged and
        // ignored.
        if (currentPageIndex >= pages.Length - 1)
        {
            Diagnostics.LogError("Already reached last page");
            return;
        }

        currentPageIndex++;
        UpdatePagesDisplay();
    }

    private void OnPreviousButtonClick()
    {
        if (currentPageIndex <= 0)
        {
            Diagnostics.LogError("Already reached first page");
            return;
        }

        currentPageIndex--;
        UpdatePagesDisplay();
    }

    private void OnSkipButtonClick()
    {
         StopTutorial();
    }

    private void OnPlayButtonClick()
    {
        StopTutorial();
    }
}
