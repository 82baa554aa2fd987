/*
 * Loading screen that shows its loading panel once the base load is done, and sets the loading
 * bar's alpha from the reported progress.
 */
using System.Collections;
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Screen")]
public class GameLoadingScreen : SingletonGuiScreen
{
    [UnityEngine.SerializeField]
    private LoadingPanel loadingPanel;

    [UnityEngine.SerializeField]
    private AgeTransform loadingBarTfm;

    [UnityEngine.SerializeField]
    private float loadingBarStartAlpha;

    [UnityEngine.SerializeField]
    private float loadingBarEndAlpha;

    protected override IEnumerator OnLoad()
    {
        yield return base.OnLoad();

        loadingPanel.Show();
        loadingBarTfm.Width = 150;

        yield break;
    }

    public void SetLoadingProgress(float progress)
    {
        // The alpha is interpolated linearly between the two values: with start 0.2, end 1 and
        // progress 0.5 it gives 0.2 + 0.5 * 0.8 = 0.6. Progress is not clamped.
        loadingBarTfm.Alpha = loadingBarStartAlpha + (progress * (loadingBarEndAlpha - loadingBarStartAlpha));
    }
}
