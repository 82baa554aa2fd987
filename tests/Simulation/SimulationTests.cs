/*
 * Exercises the simulation library through xUnit facts, building descriptors from inline XML with
 * a generic XmlSerializer helper and attaching them to simulation objects. The first fact checks
 * operation order and modifiers that cross between a parent and child, and the second checks that
 * descriptor and child changes appear only after Refresh while counting the wrapper's Refreshed
 * event. The third checks path and interpreter prerequisites as a room gains heroes. The Room and
 * Hero descriptors are shared static fields used by all three facts.
 */
using System.IO;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;
using Cyrotor.Xml.Serialization;
using Xunit;

namespace Tests
{
	public class SimulationTests
	{
		// The room's Bonus reaches its heroes' Attack, and each hero's Attack adds to the room's Strength.
		private static readonly SimulationDescriptor Room = Read<SimulationDescriptor>(
			"<SimulationDescriptor Name='Room' Type='Class'><SimulationPropertyDescriptors>" +
			"<SimulationPropertyDescriptor Name='Bonus' BaseValue='3'/><SimulationPropertyDescriptor Name='Strength'/>" +
			"</SimulationPropertyDescriptors><SimulationModifierDescriptors>" +
			"<SimulationModifierDescriptor Path='Room/Hero' TargetProperty='Attack' Operation='Addition' Value='$(Bonus)' IsBindOnSource='true'/>" +
			"</SimulationModifierDescriptors></SimulationDescriptor>");

		/// <summary>
		/// Hero's Attack starts at 10 and is added through ../Room to the parent's Strength.
		/// </summary>
		private static readonly SimulationDescriptor Hero = Read<SimulationDescriptor>(
			"<SimulationDescriptor Name='Hero' Type='Class'><SimulationPropertyDescriptors>" +
			"<SimulationPropertyDescriptor Name='Attack' BaseValue='10'/></SimulationPropertyDescriptors><SimulationModifierDescriptors>" +
			"<SimulationModifierDescriptor Path='../Room' TargetProperty='Strength' Operation='Addition' Value='$(Attack)' IsBindOnSource='true'/>" +
			"</SimulationModifierDescriptors></SimulationDescriptor>");

		private static T Read<T>(string xml)
		{
			return (T)new XmlSerializer(typeof(T)).Deserialize(System.Xml.XmlReader.Create(new StringReader(xml)));
		}

		[Fact]
		public void PropertyTakesBaseValuesAndModifiersAndReadsThroughPaths()
		{
			// 2 +4 -1 *4 /2 ^2 +50% = 150; A reads X over a binary modifier: 150 / 10.
			SimulationObject unit = new SimulationObject("Unit");
			unit.AddDescriptor(Read<SimulationDescriptor>(
				"<SimulationDescriptor Name='Unit'><SimulationPropertyDescriptors>" +
				"<SimulationPropertyDescriptor Name='A'/><SimulationPropertyDescriptor Name='X' BaseValue='2'/></SimulationPropertyDescriptors>" +
				"<SimulationModifierDescriptors>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Percent' Value='0.5'/>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Power' Value='2'/>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Division' Value='2'/>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Multiplication' Value='4'/>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Subtraction' Value='1'/>" +
				"<SimulationModifierDescriptor TargetProperty='X' Operation='Addition' Value='4'/>" +
				"<BinarySimulationModifierDescriptor TargetProperty='A' Operation='Addition' BinaryOperation='Division' Left='$(X)' Right='10'/>" +
				"</SimulationModifierDescriptors></SimulationDescriptor>"));
			// Modifiers apply by operation kind, not in their listed XML order, so this order
			// still yields 150.
			unit.Refresh();
			Assert.Equal(150f, unit.GetPropertyValue("X"));
			Assert.Equal(15f, unit.GetPropertyValue("A"));

			SimulationObject room = new SimulationObject("Room1");
			SimulationObject hero = new SimulationObject("Hero1");
			room.AddDescriptor(Room);
			hero.AddDescriptor(Hero);
			room.AddChild(hero);
			room.Refresh();
			// The paths match through the descriptors even though the objects are named Room1 and
			// Hero1. A single Refresh on the room carries Bonus into the hero and the hero's
			// Attack back into Strength: 10 + 3 = 13.
			Assert.Equal(13f, hero.GetPropertyValue("Attack"));
			Assert.Equal(13f, room.GetPropertyValue("Strength"));

			// The new base value shows only after the next Refresh: 10 + 7 = 17.
			room.SetPropertyBaseValue("Bonus", 7f);
			room.Refresh();
			Assert.Equal(17f, hero.GetPropertyValue("Attack"));
			Assert.Equal(17f, room.GetPropertyValue("Strength"));
		}

		[Fact]
		public void AddingAndRemovingDescriptorsOrChildrenChangesValuesOnRefresh()
		{
			SimulationObjectWrapper room = new SimulationObjectWrapper("Room2");
			SimulationObjectWrapper hero = new SimulationObjectWrapper("Hero2");
			room.SimulationObject.AddDescriptor(Room);
			hero.SimulationObject.AddDescriptor(Hero);
			int refreshed = 0;
			room.Refreshed += sender => refreshed++;

			room.AddChild(hero);
			// Adding a child alone changes nothing until Refresh, so Strength is still 0.
			Assert.Equal(0f, room.GetPropertyValue("Strength"));
			room.Refresh();
			Assert.Equal(13f, room.GetPropertyValue("Strength"));

			SimulationDescriptor buff = Read<SimulationDescriptor>(
				"<SimulationDescriptor Name='Buff'><SimulationModifierDescriptors>" +
				"<SimulationModifierDescriptor TargetProperty='Attack' Operation='Multiplication' Value='2'/>" +
				"</SimulationModifierDescriptors></SimulationDescriptor>");
			// Buff's multiplication applies after the room's addition: (10 + 3) * 2 = 26.
			hero.SimulationObject.AddDescriptor(buff);
			room.Refresh();
			Assert.Equal(26f, hero.GetPropertyValue("Attack"));
			Assert.Equal(26f, room.GetPropertyValue("Strength"));

			hero.SimulationObject.RemoveDescriptor(buff);
			room.Refresh();
			Assert.Equal(13f, room.GetPropertyValue("Strength"));

			// After detaching, each object needs its own Refresh. The room loses the hero's share,
			// and the hero loses Bonus and returns to 10.
			room.RemoveChild(hero);
			room.Refresh();
			hero.Refresh();
			Assert.Equal(0f, room.GetPropertyValue("Strength"));
			Assert.Equal(10f, hero.GetPropertyValue("Attack"));
			// Four equals the room's Refresh calls, because hero.Refresh raises no event on the
			// room.
			Assert.Equal(4, refreshed);
		}

		[Fact]
		public void PrerequisitesHoldByTheTagsThePathFinds()
		{
			PathPrerequisite hasHero = Read<PathPrerequisite>("<PathPrerequisite>Room/Hero</PathPrerequisite>");
			InterpreterPrerequisite twoHeroes = Read<InterpreterPrerequisite>("<InterpreterPrerequisite>$Count(Room/Hero) ge 2</InterpreterPrerequisite>");
			SimulationObject room = new SimulationObject("Room3");
			room.AddDescriptor(Room);
			// Prerequisites read the tree directly without a Refresh, and an empty room has no
			// Hero child.
			Assert.False(hasHero.Check(room));

			for (int i = 0; i < 2; i++)
			{
				// The count is 0 and then 1 before each add, which is below 2.
				Assert.False(twoHeroes.Check(room));
				SimulationObject hero = new SimulationObject("Hero" + i);
				hero.AddDescriptor(Hero);
				room.AddChild(hero);
				Assert.True(hasHero.Check(room));
			}
			// Check also accepts an InterpreterContext that wraps the object.
			Assert.True(twoHeroes.Check(new InterpreterContext(room)));
			// Equal levels group left to right.
			Assert.True(Read<InterpreterPrerequisite>("<InterpreterPrerequisite>8 - 3 - 2 eq 3 and !!(12 / 3 / 2 eq 2)</InterpreterPrerequisite>").Check(room));
			// The path starts at the checked object, so a hero by itself does not match Room/Hero.
			Assert.False(hasHero.Check(room.Children[0]));
		}
	}
}
