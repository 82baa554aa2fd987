/*
 * A category button for the construction menu that can show a "new" badge and raises OnClicked
 * with itself when clicked, if a handler is set.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Gui;

public class ConstructionCategoryPanel : GuiPanel
{
    public delegate void OnSelectedHandler(ConstructionCategoryPanel panel);
    public OnSelectedHandler OnClicked;

    [SerializeField]
    private AgeTransform newIcon;

    public void SetNewIcon(bool isNew)
    {
        this.newIcon.Visible = isNew;
    }

    private void OnClick()
    {
        if (this.OnClicked != null)
        {
            this.OnClicked(this);
        }
    }
}
