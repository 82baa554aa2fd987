/*
 * Mob handlers that reject loot, operate and repair with an error log and take no action;
 * attacking, defending and room lookup come from MovableAI.
 */
using UnityEngine;
using Cyrotor;

public class MobAI : MovableAI
{
    protected override void Loot(AITarget target)
    {
        Diagnostics.LogError("A mob cannot loot! https://media.example/LOL/whatdidyouexpect.gif");
    }

    protected override void Operate(AITarget target)
    {
        Diagnostics.LogError("A mob cannot operate! https://media.example/LOL/whatdidyouexpect.gif");
    }

    protected override void Repair(AITarget target)
    {
        Diagnostics.LogError("A mob cannot repair! https://media.example/LOL/whatdidyouexpect.gif");
    }
}
