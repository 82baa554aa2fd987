using System.Reflection;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class RegistryTests
	{
		[Fact]
		public void ARegistryValueSetBeforeQuittingIsReadBackAtTheNextStart()
		{
			UnityEngine.Host.Reset();
			UnityEngine.Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RegistryTests" + System.IO.Path.GetRandomFileName());
			Application.Registry.SetValue<float>("Options/Audio/MasterVolume", 0.25f);
			Application.Registry.SetValue("Options/Misc/TutorialAlreadyDisplayed", "Y");

			// A new process starts with no registry loaded.
			typeof(Application).GetField("registry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

			Assert.Equal(0.25f, Application.Registry.GetValue<float>("Options/Audio/MasterVolume"));
			Assert.Equal("Y", Application.Registry.GetValue("Options/Misc/TutorialAlreadyDisplayed"));
			Assert.Equal(string.Empty, Application.Registry.GetValue("Options/Controls/MoveCameraUp"));
			Assert.Equal(0.5f, Application.Registry.GetValue<float>("Options/Audio/SFXVolume", 0.5f));
		}
	}
}
