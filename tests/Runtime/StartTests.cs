using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Unity.View;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void StartRunsTheApplicationIntoRuntimeStateOutGame()
		{
			ViewScene.Clear();
			GameObject application = Program.CreateBootScene();
			Host.RunFrames(300);

			Assert.All(application.GetComponentsInChildren<Manager>(), manager => Assert.True(manager.HasBeenIgnited, manager.GetType().Name));
			Cyrotor.Unity.Runtime.Runtime runtime = Services.GetService<IRuntimeService>().Runtime;
			Assert.Equal("Dungeons", runtime.RuntimeModules[0].Name.ToString());
			Assert.True(Databases.GetDatabase<GameConfig>().ContainsKey("Default"));
			Assert.IsType<RuntimeState_OutGame>(runtime.FiniteStateMachine.CurrentState);
			Cyrotor.Unity.View.View view = Services.GetService<IViewService>().CurrentView;
			Assert.IsType<OutGameView>(view);
			Assert.True(view.Focused);
		}
	}
}
