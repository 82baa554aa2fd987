/*
 * Hero handlers for loot, operate and repair. Each checks that the target has the needed
 * component, then acts if it is in reach and otherwise moves toward it; later ticks repeat the
 * check until the target is reached.
 */
using UnityEngine;
using Cyrotor;

public class HeroAI : MovableAI
{
		private Hero hero;

		protected override void Awake()
		{
				base.Awake();

				this.hero = GetComponent<Hero>();
		}

		protected override void Loot(AITarget target)
		{
				Item itemTarget = target.GetComponent<Item>();
				if (itemTarget == null)
				{
						Diagnostics.LogError("Invalid target for Loot interaction!");
						return;
				}

				// Looting needs only a shared room; there is no distance check.
				if (target.GetCurrentRoom() == this.GetCurrentRoom())
				{
						this.hero.LootItem(itemTarget);
				}
				else
				{
						this.moverCpnt.MoveToPosition(target.transform.position);
				}
		}

		protected override void Operate(AITarget target)
		{
				MajorModule moduleTarget = target.GetComponent<MajorModule>();
				if (moduleTarget == null)
				{
						Diagnostics.LogError("Invalid target for Operate interaction!");
						return;
				}

				// Compares squared distances: at 2 units with OperatingDist 2, 4 ≤ 4 lets the hero
				// operate.
				if (target.GetCurrentRoom() == this.GetCurrentRoom() &&
					dungeon.GetSqrDistanceFromTo(this.transform.position, target.transform.position) <=
					moduleTarget.OperatingDist * moduleTarget.OperatingDist)
				{
						this.hero.OperateModule(moduleTarget);
				}
				else
				{
						this.moverCpnt.MoveToPosition(target.transform.position);
				}
		}

		protected override void Repair(AITarget target)
		{
				Module moduleTarget = target.GetComponent<Module>();
				if (moduleTarget == null)
				{
						Diagnostics.LogError("Invalid target for Repair interaction!");
						return;
				}

				// Same rule as operating, but with RepairingDist.
				if (target.GetCurrentRoom() == this.GetCurrentRoom() &&
					dungeon.GetSqrDistanceFromTo(this.transform.position, target.transform.position) <=
					moduleTarget.RepairingDist * moduleTarget.RepairingDist)
				{
						this.hero.RepairModule(moduleTarget);
				}
				else
				{
						this.moverCpnt.MoveToPosition(target.transform.position);
				}
		}
}
