/*
 * Module target that reports the module's parent room as its location.
 */
using UnityEngine;

public class ModuleAITarget : AITarget
{
    private Module module;

    public override Room GetCurrentRoom()
    {
        return this.module.ParentRoom;
    }

    protected override void Awake()
    {
        base.Awake();

        this.module = GetComponent<Module>();
    }
}
