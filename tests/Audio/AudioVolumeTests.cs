/*
 * Checks that SFX and music volumes set through the audio volume service show up at once as the
 * volumes read back for the "SFX" and "Music" categories. After SaveCurrentVolumes, a second boot
 * from the persistent data path restores the same values.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class AudioVolumeTests
	{
		[Fact]
		public void TheVolumesSetInOptionsAreAppliedToTheirCategoriesAtStartAndWhenChangedAndKeptForTheNextStart()
		{
			ViewScene.Boot();
			IAudioVolumeService volumes = Services.GetService<IAudioVolumeService>();
			volumes.SetSFXVolume(0.5f);
			volumes.SetBGMVolume(0.25f);
			Assert.Equal(0.5f, AudioTests.Volume("SFX"));
			Assert.Equal(0.25f, AudioTests.Volume("Music"));
			volumes.SaveCurrentVolumes();

			ViewScene.Boot(Host.PersistentDataPath);
			Assert.Equal(0.5f, AudioTests.Volume("SFX"));
			Assert.Equal(0.25f, AudioTests.Volume("Music"));
		}
	}
}
