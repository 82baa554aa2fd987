using UnityEngine;
using Application = Cyrotor.Unity.Framework.Application;
using Xunit;

namespace Tests
{
	public class AudioVolumeTests
	{
		[Fact]
		public void TheVolumesSetInOptionsAreAppliedToTheirCategoriesAtStartAndWhenChangedAndKeptForTheNextStart()
		{
			GameObject root = ViewScene.Create(typeof(AudioManager), typeof(AudioVolumeManager));
			Application.Registry.SetValue<float>("Options/Audio/SFXVolume", 0.5f);
			root.GetComponent<AudioManager>().ProjectFilePath = AudioTests.Data("Audio/Master.txt");
			ViewScene.Start(root);
			string persistentDataPath = Host.PersistentDataPath;
			Assert.Equal(0.5f, AudioTests.Volume("SFX"));

			IAudioVolumeService volumes = root.GetComponent<AudioVolumeManager>();
			volumes.SetBGMVolume(0.25f);
			Assert.Equal(0.25f, AudioTests.Volume("Music"));
			volumes.SaveCurrentVolumes();

			root = ViewScene.Create(typeof(AudioManager), typeof(AudioVolumeManager));
			Host.PersistentDataPath = persistentDataPath;
			root.GetComponent<AudioManager>().ProjectFilePath = AudioTests.Data("Audio/Master.txt");
			ViewScene.Start(root);
			Assert.Equal(0.5f, AudioTests.Volume("SFX"));
			Assert.Equal(0.25f, AudioTests.Volume("Music"));
		}
	}
}
