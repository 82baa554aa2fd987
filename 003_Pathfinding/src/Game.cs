/*
 * Starts and tears down a game session. Launch runs LoadGame, which starts the Dungeon singleton.
 * OnRelease runs the base release and then resets shared state: static hero, mob, door and AI
 * target registries, the dungeon generator, construction and dialog UI, and the unique ID
 * database.
 */
using System.Collections;

using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Generates dungeon and manages gameplay loop
/// </summary>
public class Game : Cyrotor.Unity.Game.Game
{
  public IEnumerator Launch()
  {
    yield return this.LoadGame();
  }

  protected override IEnumerator OnIgnite()
  {
    yield return base.OnIgnite();
  }

  protected override void OnRelease()
  {
    base.OnRelease();

    Diagnostics.LogWarning("Game.OnRelease");

    // These static collections live across sessions, so clearing them keeps entries from a
    // previous game out of the next one.
    Hero.ActiveRecruitedHeroes.Clear();

    Mob.ActiveMobs.Clear();

    Door.OpenedDoorIDsHistory.Clear();

    AITarget.ClearActiveTargets();

    SingletonManager.Get<DungeonGenerator2>().Clear();

    var constructionPanel = SingletonManager.Get<ConstructionPanel>();
    constructionPanel.UnselectCurrentCategory();
    constructionPanel.SetModuleDestructionMode(false);

    SingletonManager.Get<DialogPanel>().Hide(false);

    SingletonManager.Get<HeroRecruitmentPanel>().Hide(false);

    UniqueIDManager.ClearDB();
  }
  
  private IEnumerator LoadGame()
  {     
    Diagnostics.Log("Loading my game...");

    SingletonManager.Get<Dungeon>().StartDungeon();

    Diagnostics.Log("Game has been loaded.");

    // The yield break makes LoadGame an iterator that ends right after the dungeon has started.
    yield break;
  }
}
