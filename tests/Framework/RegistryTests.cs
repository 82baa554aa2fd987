/*
 * Checks that values set in Application.Registry are read back after the static registry field is
 * cleared by reflection. The persistent data path points at a new temporary folder. Missing keys
 * read as an empty string or as the given default.
 */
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
			FieldInfo registry = typeof(Application).GetField("registry", BindingFlags.NonPublic | BindingFlags.Static);
			// Clearing before the first write keeps any registry already held in memory from being
			// used under the new path.
			registry.SetValue(null, null);
			Application.Registry.SetValue<float>("Options/Audio/MasterVolume", 0.25f);
			Application.Registry.SetValue("Options/Misc/TutorialAlreadyDisplayed", "Y");

			// A new process starts with no registry loaded.
			registry.SetValue(null, null);

			Assert.Equal(0.25f, Application.Registry.GetValue<float>("Options/Audio/MasterVolume"));
			Assert.Equal("Y", Application.Registry.GetValue("Options/Misc/TutorialAlreadyDisplayed"));
			Assert.Equal(string.Empty, Application.Registry.GetValue("Options/Controls/NoSuchControl"));
			Assert.Equal(0.5f, Application.Registry.GetValue<float>("Options/Audio/NoSuchVolume", 0.5f));
		}
	}
}
