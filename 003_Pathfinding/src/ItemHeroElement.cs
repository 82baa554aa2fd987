/// <summary>
/// Pairs an item hero config with its rarity, built either from an existing inventory item or from
/// a config and rarity. GetItemHeroName localizes "%Item_&lt;name&gt;" and, when the rarity
/// supplies a non-empty colour value, puts that colour before the name and the #REVERT# marker
/// after it.
/// </summary>
public class ItemHeroElement
{
	public ItemHeroConfig ItemHeroCfg { get; private set; }
	public RarityConfig RarityCfg { get; private set; }

	/////////////////////////////////////////////////////////////////////////////////
	//  Constructors																   //
	/////////////////////////////////////////////////////////////////////////////////
	public ItemHeroElement(InventoryItem item)
	{
		ItemHeroCfg = item.ItemConfig;
		RarityCfg = item.RarityCfg;
	}

	public ItemHeroElement(ItemHeroConfig config, RarityConfig rarity)
	{
		ItemHeroCfg = config;
		RarityCfg = rarity;
	}

	public string GetItemHeroName()
	{
		string itemName = AgeLocalizer.Instance.LocalizeString("%Item_" + ItemHeroCfg.Name.ToString());
		string color = string.Empty;

		if(RarityCfg != null)
		{
			color = RarityCfg.GetRarityColorHexaValue();
			if(!string.IsNullOrEmpty(color))
			{
				itemName = color + itemName + "#REVERT#";	// #REVERT# stops the coloration
			}
		}

		return itemName;
	}
}
