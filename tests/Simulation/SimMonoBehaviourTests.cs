using System;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SimMonoBehaviourTests
	{
		private class MobProbe : SimMonoBehaviour
		{
			public override Type GetSimClass()
			{
				return typeof(Mob);
			}
		}

		[Fact]
		public void SimMonoBehaviourAnswersComputedPropertyValue()
		{
			IDatabase<SimulationDescriptor> database = Databases.GetDatabase<SimulationDescriptor>(false);
			if (database == null || !database.ContainsKey("Mob"))
			{
				Assert.True(Databases.LoadDatabase<SimulationDescriptor>(System.IO.Path.Combine(AppContext.BaseDirectory, "Public", "Databases", "SimulationDescriptors.xml")));
			}
			// The Mob class descriptor from the data: MoveSpeedReal = MoveSpeed * (1 - DebuffSpeedReducerEffect).
			MobProbe mob = new GameObject("Mob").AddComponent<MobProbe>();
			mob.SetSimPropertyBaseValue(SimulationProperties.MoveSpeed, 4f);
			mob.SetSimPropertyBaseValue(SimulationProperties.DebuffSpeedReducerEffect, 0.25f);
			Assert.Equal(3f, mob.GetSimPropertyValue(SimulationProperties.MoveSpeedReal));
			Assert.Equal("Mob", (string)mob.GetDescriptorByType(SimulationProperties.SimDescTypeClass).Name);

			mob.AddDescriptor(SimMonoBehaviour.GetDBDescriptorByName("Dungeon_Level1"));
			Assert.Equal(2f, mob.GetSimPropertyValue(SimulationProperties.InitHeroCount));
		}
	}
}
