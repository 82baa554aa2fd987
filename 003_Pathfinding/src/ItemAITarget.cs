/*
 * Item target that reports the item's parent room as its location.
 */
using UnityEngine;

public class ItemAITarget : AITarget
{
    private Item item;

    public override Room GetCurrentRoom()
    {
        return this.item.ParentRoom;
    }

    protected override void Awake()
    {
        base.Awake();

        this.item = GetComponent<Item>();
    }
}
