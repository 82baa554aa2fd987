/*
 * Holds the hero given to Bind; HeroListPanel places and binds it below the stats panel of the
 * selected hero.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Runtime;

public class HeroEquipmentPanel : GuiPanel
{ 
    [SerializeField]
    private AgeTransform itemsTable;

    [SerializeField]
    private Transform itemPrefab;
    public Hero Hero { get; private set; }

    public void Bind(Hero hero)
    {
        this.Hero = hero;
    }
      
}
