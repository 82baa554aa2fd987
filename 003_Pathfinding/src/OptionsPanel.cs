/*
 * Edits the display mode and five volume levels, applying each change live through the resolution
 * and audio volume services; Confirm saves the values and Cancel restores the saved ones. OnLoad
 * fetches both services and subscribes to their change events, whose handlers call RefreshContent,
 * so toggles, sliders and labels are redrawn from the services' values whenever either reports a
 * change. While the panel is shown, the game menu panel is disabled; it is enabled again after the
 * hide.
 */
using System.Collections;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.View;
using UnityEngine;

public class OptionsPanel : SingletonGuiPanel
{
	/// <summary>
	/// Scale between a service volume and the number on screen; with 100, a volume of 0.5 shows as
	/// 50.
	/// </summary>
	[SerializeField]
	private float displayedVolumeMultiplier;

	[SerializeField]
	private AgeControlToggle bestPixelPerfectToggle;

	[SerializeField]
	private AgeControlToggle bestStrechedSameRatioToggle;

	[SerializeField]
	private AgeControlToggle fullStrechedToggle;

	[SerializeField]
	private AgeControlSlider masterVolSlider;

	[SerializeField]
	private AgePrimitiveLabel masterVolValue;

	[SerializeField]
	private AgeControlSlider bgmVolSlider;

	[SerializeField]
	private AgePrimitiveLabel bgmVolValue;

	[SerializeField]
	private AgeControlSlider ambianceVolSlider;

	[SerializeField]
	private AgePrimitiveLabel ambianceVolValue;

	[SerializeField]
	private AgeControlSlider sfxVolSlider;

	[SerializeField]
	private AgePrimitiveLabel sfxVolValue;

	[SerializeField]
	private AgeControlSlider guiVolSlider;

	[SerializeField]
	private AgePrimitiveLabel guiVolValue;

	private IGameResolutionService gameResolutionManager;
	private IAudioVolumeService audioVolumeManager;

	/// <summary>
	/// Reads both services, so it must not run before OnLoad has assigned them; OnLoad ends by
	/// calling it.
	/// </summary>
	public override void RefreshContent()
	{
		base.RefreshContent();
		
		GameResolution currentGameRes = gameResolutionManager.CurrentResolution;

		// The pixel-perfect toggle is hidden when the service offers no such resolution; each
		// toggle is on only when its type matches the current resolution type.
		bestPixelPerfectToggle.AgeTransform.Visible = gameResolutionManager.BestPixelPerfectResolution != null;
		bestPixelPerfectToggle.State = currentGameRes.Type == GameResolutionType.BestPixelPerfect;
		bestStrechedSameRatioToggle.State = currentGameRes.Type == GameResolutionType.BestStrechedSameRatio;
		fullStrechedToggle.State = currentGameRes.Type == GameResolutionType.FullStreched;

		UpdateMasterVolumeDisplay();
		UpdateBGMVolumeDisplay();
		UpdateAmbianceVolumeDisplay();
		UpdateSFXVolumeDisplay();
		UpdateGUIVolumeDisplay();
	}

	public void UpdateMasterVolumeDisplay()
	{
		UpdateVolumeDisplay(masterVolSlider, masterVolValue, audioVolumeManager.GetMasterVolume());
	}

	public void UpdateBGMVolumeDisplay()
	{
		UpdateVolumeDisplay(bgmVolSlider, bgmVolValue, audioVolumeManager.GetBGMVolume());
	}

	public void UpdateAmbianceVolumeDisplay()
	{
		UpdateVolumeDisplay(ambianceVolSlider, ambianceVolValue, audioVolumeManager.GetAmbianceVolume());
	}

	public void UpdateSFXVolumeDisplay()
	{
		UpdateVolumeDisplay(sfxVolSlider, sfxVolValue, audioVolumeManager.GetSFXVolume());
	}

	public void UpdateGUIVolumeDisplay()
	{
		UpdateVolumeDisplay(guiVolSlider, guiVolValue, audioVolumeManager.GetGUIVolume());
	}

	protected override IEnumerator OnLoad()
	{
		yield return base.OnLoad();

		gameResolutionManager = Cyrotor.Unity.Framework.Services.GetService<IGameResolutionService>();
		audioVolumeManager = Cyrotor.Unity.Framework.Services.GetService<IAudioVolumeService>();

		gameResolutionManager.OnGameResolutionChanged += OnGameResolutionChanged;
		audioVolumeManager.OnAudioVolumesChanged += OnAudioVolumesChanged;

		RefreshContent();
	}

	protected override IEnumerator OnShow(params object[] parameters)
	{
		yield return base.OnShow(parameters);

		// The game menu underneath is disabled only after the base show completes, and OnHide
		// enables it again only after the base hide.
		this.GuiService.GetGuiPanel<GameMenuPanel>().GetComponent<AgeTransform>().Enable = false;
	}

	protected override IEnumerator OnHide(bool instant)
	{
		yield return base.OnHide(instant);
		
		this.GuiService.GetGuiPanel<GameMenuPanel>().GetComponent<AgeTransform>().Enable = true;
	}

	#region Events

	private void OnGameResolutionChanged()
	{
		RefreshContent();
	}

	private void OnAudioVolumesChanged()
	{
		RefreshContent();
	}

	private void OnConfirmButtonClick(GameObject obj)
	{
		// Saving makes the current live values the ones a later Cancel returns to.
		gameResolutionManager.SaveCurrentGameResolution();
		audioVolumeManager.SaveCurrentVolumes();

		Hide();
	}

	private void OnCancelButtonClick(GameObject obj)
	{
		// Undoes every live change to resolution and volumes made since the last save.
		gameResolutionManager.RestoreSavedGameResolution();
		audioVolumeManager.RestoreSavedVolumes();

		Hide();
	}

	private void OnBestPixelPerfectResButtonClick(GameObject obj)
	{
		gameResolutionManager.SetBestPixelPerfectResolution();
	}

	private void OnBestStrechedSameRatioResButtonClick(GameObject obj)
	{
		gameResolutionManager.SetBestStrechedSameRatioResolution();
	}

	private void OnFullStrechedResButtonClick(GameObject obj)
	{
		gameResolutionManager.SetFullStrechedResolution();
	}

	private void OnMasterVolumeSliderDrag()
	{
		// The slider value is rounded to a whole displayed step before it is turned back into a
		// volume; with multiplier 100, a slider at 37.6 sets 0.38.
		audioVolumeManager.SetMasterVolume(Mathf.Round(masterVolSlider.CurrentValue) / displayedVolumeMultiplier);
	}

	private void OnBGMVolumeSliderDrag()
	{
		audioVolumeManager.SetBGMVolume(Mathf.Round(bgmVolSlider.CurrentValue) / displayedVolumeMultiplier);

	}

	private void OnAmbianceVolumeSliderDrag()
	{
		audioVolumeManager.SetAmbianceVolume(Mathf.Round(ambianceVolSlider.CurrentValue) / displayedVolumeMultiplier);
	}

	private void OnSFXVolumeSliderDrag()
	{
		audioVolumeManager.SetSFXVolume(Mathf.Round(sfxVolSlider.CurrentValue) / displayedVolumeMultiplier);
	}

	private void OnGUIVolumeSliderDrag()
	{
		audioVolumeManager.SetGUIVolume(Mathf.Round(guiVolSlider.CurrentValue) / displayedVolumeMultiplier);
	}

	/// <summary>
	/// The label gets the rounded display value but the slider the unrounded one: with multiplier
	/// 100, a volume of 0.374 shows 37 while the slider sits at 37.4.
	/// </summary>
	private void UpdateVolumeDisplay(AgeControlSlider slider, AgePrimitiveLabel valueLabel, float volume)
	{
		float textValue = volume * displayedVolumeMultiplier;

		valueLabel.Text = Mathf.Round(textValue).ToString();
		slider.CurrentValue = textValue;
	}
	#endregion
}
