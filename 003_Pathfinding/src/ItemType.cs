/// <summary>
/// Item categories: FIDS, four blueprint kinds, hero items and chests.
/// </summary>
public enum ItemType
{
    FIDS,
    MajorModuleBlueprint,
    MinorModuleSupportBlueprint,
    MinorModuleOffenseBlueprint,
    MinorModuleDebuffBlueprint,
    ItemHero,
    Chest
}
