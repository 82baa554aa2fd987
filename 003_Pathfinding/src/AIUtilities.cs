/// <summary>
/// Enums for the kinds of interaction an AI can perform and the kinds of target it can pick.
/// </summary>
public enum AIInteraction
{
    Attack,
    Operate,
    Repair,
    Loot,
    Defend
}

public enum AITargetType
{
    Mob,
    Hero,
    HeroWithCrystal,
    NPC,
    Crystal,
    MajorModule,
    MinorModule,
    Item,
    FreeHero,
    RoomDefenseSpot
}
