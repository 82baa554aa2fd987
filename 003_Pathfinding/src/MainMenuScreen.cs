/*
 * Main menu screen. After the base show it opens the main menu panel, turns on the menu camera and
 * restarts the menu music, and it shows the disclaimer panel while the registry holds no
 * acceptance value.
 */
using Cyrotor.Unity.Gui;

[ScriptPath("Gui/Screen")]
public class MainMenuScreen : SingletonGuiScreen
{
    protected override System.Collections.IEnumerator OnShow(params object[] parameters)
    {
        yield return base.OnShow(parameters);

        SingletonManager.Get<MainMenuPanel>().Show();

        UnityEngine.Camera mainMenuCam = SingletonManager.Get<MainMenuCamera>().camera;
        mainMenuCam.enabled = true;

        Cyrotor.Diagnostics.Log("Show main menu screen");

        Cyrotor.Unity.Audio.IAudioLayeredMusicService musicService = Cyrotor.Unity.Framework.Services.GetService<Cyrotor.Unity.Audio.IAudioLayeredMusicService>();
        // All music stops first so no earlier track keeps playing under the menu theme.
        musicService.StopAllMusics();
        musicService.PlayLayeredMusic("MusicMenu", "MusicMenu", 10);

        if(string.IsNullOrEmpty(Cyrotor.Unity.Framework.Application.Registry.GetValue(DisclaimerPanel.RegistryDisclaimerAcceptedKey)))
        {
            SingletonManager.Get<DisclaimerPanel>().Show();
        }        
    }
}
