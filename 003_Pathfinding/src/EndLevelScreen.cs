/*
 * Shows the end-of-level panel over this screen and starts every child DynamicTextureAutoLoader.
 * Hiding the screen also hides the panel and then shows MainGameScreen again.
 */
using Cyrotor.Unity.Gui;

public class EndLevelScreen : SingletonGuiScreen
{
    [UnityEngine.SerializeField]
    private GuiPanel endLevelPanel;

    public override void Show(params object[] parameters)
    {
        base.Show(parameters);

        endLevelPanel.Show();

        DynamicTextureAutoLoader[] dynamicTextureLoaders = GetComponentsInChildren<DynamicTextureAutoLoader>();
        foreach (var dynamicTextureLoader in dynamicTextureLoaders)
        {
            dynamicTextureLoader.AutoLoad();
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);

        endLevelPanel.Hide(instant);

        SingletonManager.Get<MainGameScreen>().Show();
    }
}
