using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class HeroTests
	{
		[Fact]
		public void SelectingAHeroRaisesTheSelectionEventAndSwitchHeroCyclesThroughTheRecruitedHeroes()
		{
			DungeonScene.Create(7);
			List<Hero> selected = new List<Hero>();
			Services.GetService<IGameEventService>().OnHeroSelectionChanged += hero => selected.Add(hero);
			Hero first = Hero.ActiveRecruitedHeroes[0], second = Hero.ActiveRecruitedHeroes[1];

			second.Select(false);
			Hero.SwitchHero(1);
			Hero.SwitchHero(1);

			Assert.Equal(new[] { second, first, second }, selected);
			Assert.Same(second, Hero.SelectedHero);
		}
	}
}
