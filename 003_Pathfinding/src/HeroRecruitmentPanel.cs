/*
 * Recruitment prompt pinned over a hero. Display stores the hero, shows its food cost tinted by
 * whether it can be recruited, ties the panel to the hero's transform and shows it. Recruiting or
 * ignoring hides both this panel and the dialog panel.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;

public class HeroRecruitmentPanel : SingletonGuiPanel
{
    [SerializeField]
    private AgePrimitiveLabel foodCostLabel;
 
	private Hero hero;
    public void Display(Hero hero)
    {
        this.hero = hero;

		float recruitmentCost = this.hero.Config.RecruitmentFoodCost;
		this.foodCostLabel.Text = recruitmentCost.ToString();
        // Red for too little food takes priority over grey for a full roster, whose cap comes from
        // the first GameConfig entry. Green means neither limit applies. A cost of 30 with 20 food
        // is red even at the cap.
        if (SingletonManager.Get<Dungeon>().FoodStock < recruitmentCost)
        {
            foodCostLabel.TintColor = Color.red;
        }
        else if (Hero.ActiveRecruitedHeroes.Count >= Databases.GetDatabase<GameConfig>(false).GetValues()[0].MaxRecruitedHeroCount)
        {
            foodCostLabel.TintColor = Color.grey;
        }
        else
        {
            foodCostLabel.TintColor = Color.green;
        }

		// Needs a GamePositionSync on this object to keep the prompt over the hero.
		this.GetComponent<GamePositionSync>().GameEntityTfm = this.hero.transform;
		
		Show();
    }

    private void OnRecruitButtonClick()
    {
        hero.Recruit(false);
        Hide();
        SingletonManager.Get<DialogPanel>().Hide();
    }

    private void OnIgnoreButtonClick()
    {
        Hide();
        SingletonManager.Get<DialogPanel>().Hide();
    }
}
