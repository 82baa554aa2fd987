/*
 * Tutorial page that starts all its modifiers after showing and resets them after hiding, so each
 * visit plays them from the beginning.
 */
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Panel")]
public class TutorialPagePanel : GuiPanel
{
    protected override System.Collections.IEnumerator OnShow(params object[] parameters)
    {
        yield return base.OnShow(parameters);
        AgeTransform.StartAllModifiers(true, true);
    }

    protected override System.Collections.IEnumerator OnHide(bool instant)
    {
        yield return base.OnHide(instant);
        AgeTransform.ResetAllModifiers(true, true);
    }
}
