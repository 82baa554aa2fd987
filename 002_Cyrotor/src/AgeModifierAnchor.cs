/*
 * Animates any chosen subset of a sibling AgeTransform's layout values: the percent anchors and
 * the pixel margins and offsets, each with its own flag, start and end. Pixel results are cast to
 * int on every update. In high-definition mode the pixel starts and ends are scaled once in Awake,
 * unless the transform is FixedSize.
 */
using UnityEngine;

public class AgeModifierAnchor : AgeModifier
{
    /// <summary>
    /// Percent anchors are not scaled in Awake; only margins and offsets are.
    /// </summary>
    public bool AnimateLeft = false;
    public float StartLeft = 0.0f;
    public float EndLeft = 0.0f;

    public bool AnimateRight = false;
    public float StartRight = 0.0f;
    public float EndRight = 0.0f;

    public bool AnimateTop = false;
    public float StartTop = 0.0f;
    public float EndTop = 0.0f;

    public bool AnimateBottom = false;
    public float StartBottom = 0.0f;
    public float EndBottom = 0.0f;


    public bool AnimateLeftMargin = false;
    public float StartLeftMargin = 0;
    public float EndLeftMargin = 0;

    public bool AnimateRightMargin = false;
    public float StartRightMargin = 0;
    public float EndRightMargin = 0;

    public bool AnimateTopMargin = false;
    public float StartTopMargin = 0;
    public float EndTopMargin = 0;

    public bool AnimateBottomMargin = false;
    public float StartBottomMargin = 0;
    public float EndBottomMargin = 0;


    public bool AnimateLeftOffset = false;
    public float StartLeftOffset = 0;
    public float EndLeftOffset = 0;

    public bool AnimateRightOffset = false;
    public float StartRightOffset = 0;
    public float EndRightOffset = 0;

    public bool AnimateTopOffset = false;
    public float StartTopOffset = 0;
    public float EndTopOffset = 0;

    public bool AnimateBottomOffset = false;
    public float StartBottomOffset = 0;
    public float EndBottomOffset = 0;


    /// <summary>
    /// base.Awake must come first, because at play time it fills in the AgeTransform read here.
    /// Example with a factor of 1.5: a margin of 5 becomes 7.5, which Mathf.Round turns into 8.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (AgeUtils.HighDefinition && !AgeTransform.FixedSize)
        {
            StartLeftMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartLeftMargin));
            EndLeftMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndLeftMargin));
            StartRightMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartRightMargin));
            EndRightMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndRightMargin));
            StartTopMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartTopMargin));
            EndTopMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndTopMargin));
            StartBottomMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartBottomMargin));
            EndBottomMargin = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndBottomMargin));
            StartLeftOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartLeftOffset));
            EndLeftOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndLeftOffset));
            StartRightOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartRightOffset));
            EndRightOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndRightOffset));
            StartTopOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartTopOffset));
            EndTopOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndTopOffset));
            StartBottomOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * StartBottomOffset));
            EndBottomOffset = (int)(Mathf.Round(AgeUtils.HighDefinitionFactor * EndBottomOffset));
        }
    }

    /// <summary>
    /// Each flag works on its own. The int cast truncates toward zero, so 7.9 becomes 7 and -7.9
    /// becomes -7.
    /// </summary>
    protected override void SpecificUpdate()
    {
        if (this.AgeTransform != null)
        {
            if (AnimateLeft)
                AgeTransform.PercentLeft = EvaluateValue(StartLeft, EndLeft);
            if (AnimateRight)
                AgeTransform.PercentRight = EvaluateValue(StartRight, EndRight);
            if (AnimateTop)
                AgeTransform.PercentTop = EvaluateValue(StartTop, EndTop);
            if (AnimateBottom)
                AgeTransform.PercentBottom = EvaluateValue(StartBottom, EndBottom);
            if (AnimateLeftMargin)
                AgeTransform.PixelMarginLeft = (int)(EvaluateValue(StartLeftMargin, EndLeftMargin));
            if (AnimateRightMargin)
                AgeTransform.PixelMarginRight = (int)(EvaluateValue(StartRightMargin, EndRightMargin));
            if (AnimateTopMargin)
                AgeTransform.PixelMarginTop = (int)(EvaluateValue(StartTopMargin, EndTopMargin));
            if (AnimateBottomMargin)
                AgeTransform.PixelMarginBottom = (int)(EvaluateValue(StartBottomMargin, EndBottomMargin));
            if (AnimateLeftOffset)
                AgeTransform.PixelOffsetLeft = (int)(EvaluateValue(StartLeftOffset, EndLeftOffset));
            if (AnimateRightOffset)
                AgeTransform.PixelOffsetRight = (int)(EvaluateValue(StartRightOffset, EndRightOffset));
            if (AnimateTopOffset)
                AgeTransform.PixelOffsetTop = (int)(EvaluateValue(StartTopOffset, EndTopOffset));
            if (AnimateBottomOffset)
                AgeTransform.PixelOffsetBottom = (int)(EvaluateValue(StartBottomOffset, EndBottomOffset));
        }
    }
}
