/*
 * Stationary module behaviour whose only real action is attacking. It attacks when the module
 * allows it, the target has Health, shares the module's room and lies in range. Otherwise it does
 * nothing, and later ticks retry. Every other interaction logs an error.
 */
using UnityEngine;
using Cyrotor;

public class ModuleAI : AI
{
		private Module module;

		protected override void Awake()
		{
				base.Awake();

				this.module = GetComponent<Module>();
		}

		/// <summary>
		/// The module's parent room decides which targets count as same-room in AI selection.
		/// </summary>
		protected override Room GetCurrentRoom()
		{
				return this.module.ParentRoom;
		}

		protected override void Attack(AITarget target)
		{
				if (!module.CanAttack)
				{
						// Still cooling down after last attack
						return;
				}

				if (this.debug)
				{
						Diagnostics.LogWarning(this.name + " Attack " + target.name);
				}

				Health targetHealth = target.GetComponent<Health>();
				if (targetHealth == null)
				{
						Diagnostics.LogError("Invalid target for Attack interaction!");
						return;
				}
						
				// Range is given in tiles and converted with the tile width: AttackRange 3 with
				// tile x 2 gives 6 units, compared below as 36 against the squared distance.
				float attackRange = this.simMB.GetSimPropertyValue(SimulationProperties.AttackRange) * SingletonManager.Get<Dungeon>(true).GetTileSize().x;
				if (this.debug)
				{
						Diagnostics.Log("attackRange=" + attackRange);
						Diagnostics.Log("distance=" + Vector3.Distance(this.transform.position, target.transform.position));
				}
				if (target.GetCurrentRoom() == this.GetCurrentRoom() &&
					dungeon.GetSqrDistanceFromTo(this.transform.position, target.transform.position) <= attackRange * attackRange)
				{
						if (this.debug)
						{
								Diagnostics.Log("TARGET IN RANGE: ATTACK");
						}
						this.attackerCpnt.Attack(targetHealth);
				}
		}

		protected override void Loot(AITarget target)
		{
				Diagnostics.LogError("A module cannot loot! https://media.example/LOL/whatdidyouexpect.gif");
		}

		protected override void Operate(AITarget target)
		{
				Diagnostics.LogError("A module cannot operate! https://media.example/LOL/whatdidyouexpect.gif");
		}

		protected override void Repair(AITarget target)
		{
				Diagnostics.LogError("A module cannot repair! https://media.example/LOL/whatdidyouexpect.gif");
		}

		protected override void Defend(AITarget target)
		{
				Diagnostics.LogError("A module cannot defend! https://media.example/LOL/whatdidyouexpect.gif");
		}
}
