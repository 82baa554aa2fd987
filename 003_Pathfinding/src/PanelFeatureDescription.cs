/*
 * Description feature that picks the text for its label and resizes the panel to fit it. Sources
 * are tried in order: content starting with '%', then a context implementing
 * IDescriptionFeatureProvider, then the context's Gui entry, then a GUI element found by content,
 * and finally content itself.
 */
using Cyrotor.Unity.Gui;

public class PanelFeatureDescription : GuiPanelFeature
{
    public AgePrimitiveLabel Description;

    public override Cyrotor.StaticString InternalName
    {
        get
        {
            return "Description";
        }
        protected set
        {
        }
    }

    public float DefaultWidth { get; set; }

    protected override void Awake()
    {
        base.Awake();
        
        // Captured once at Awake, before OnShow can shrink the panel, so later shows wrap against
        // the designed width rather than an earlier one-line width.
        DefaultWidth = AgeTransform.Width;
    }

    protected override System.Collections.IEnumerator OnShow(params object[] parameters)
    {
        Description.AgeTransform.Height = 0;

        // Content starting with '%' is passed straight to the label, ahead of every other source.
        if (content.StartsWith("%"))
        {
            Description.Text = content;
        }
        else if (context is IDescriptionFeatureProvider)
        {
            Description.Text = (context as IDescriptionFeatureProvider).Description;
        }
        else
        {
            IGuiEntity guiEntity = context as IGuiEntity;
            if (context != null && guiEntity != null && guiEntity.Gui != null)
            {
                Description.Text = guiEntity.Gui.Description;
            }
            else
            {
                GuiElement guiElement;
                if (this.GuiService.GuiPanelHelper.TryGetGuiElement(content, out guiElement))
                {
                    Description.Text = guiElement.Description;
                }
                else
                {
                    Description.Text = content;
                }
            }
        }

        if (!string.IsNullOrEmpty(Description.Text))
        {
            // The label gets the default width minus its left and right margins, so wrapping uses
            // the inner width.
            Description.AgeTransform.Width = DefaultWidth - Description.AgeTransform.PixelMarginLeft - Description.AgeTransform.PixelMarginRight;
            Description.ComputeText();
                        
            // Height is one line height per wrapped line plus the top margin: three lines of 16
            // with a top margin of 4 give 52. With empty text the panel keeps its earlier size.
            AgeTransform.Height = Description.Font.LineHeight * Description.TextLines.Count + Description.AgeTransform.PixelMarginTop ;

            // if only one line, we adjust the panel width to the text size
            if (Description.TextLines.Count == 1)
            {
                AgeTransform.Width = (Description.AgeTransform.PixelMarginLeft + Description.Font.ComputeTextWidth(Description.TextLines[0]) + Description.AgeTransform.PixelMarginRight);
            }
            else
            {
                AgeTransform.Width = DefaultWidth;
            }
        }

        yield return base.OnShow(parameters);
    }
}
