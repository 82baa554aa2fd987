/*
 * Runs queries read from XML against a query Engine over two bags of items. The engine is given a
 * root enumerable, a per-bag enumerable, a filter keyed on PathPrerequisite and a sorter. From,
 * First, Last, Limit and Any are checked on the items they return, and unknown keywords raise
 * InvalidQueryException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrotor.Query;
using Cyrotor.Query.Xml;
using Cyrotor.Unity.Simulation.Advanced;
using Xunit;

namespace Tests
{
	public class QueryTests
	{
		private class Bag
		{
			public List<Item> Items = new List<Item>();
		}

		private class Item
		{
			public string Kind;
			public int Value;
		}

		/// <summary>
		/// Deserializes a query type from an XML string with the Cyrotor XML serializer.
		/// </summary>
		private static T Read<T>(string xml)
		{
			Cyrotor.Xml.Serialization.XmlSerializer serializer = new Cyrotor.Xml.Serialization.XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(System.Xml.XmlReader.Create(new StringReader(xml)));
		}

		[Fact]
		public void AQueryReadFromXmlRunsAgainstTheEnginesEnumerablesFiltersAndSortersAndReturnsTheObjectsItNames()
		{
			Item sword = new Item { Kind = "Sword", Value = 3 };
			Item axe = new Item { Kind = "Axe", Value = 1 };
			Item dagger = new Item { Kind = "Sword", Value = 2 };
			Item shield = new Item { Kind = "Shield", Value = 0 };
			// Walking the bags gives sword, axe, dagger, shield; the two items of Kind "Sword" are
			// sword (3) and dagger (2).
			Bag[] bags = new[] { new Bag { Items = { sword, axe } }, new Bag { Items = { dagger, shield } } };
			Engine engine = new Engine();
			engine.RegisterEnumerable("Bags", keyword => bags);
			engine.RegisterParametizedEnumerable<Bag>("Items", bag => bag.Items);
			// The filter compares the PathPrerequisite element's text with the item's Kind, so the
			// Sword prerequisite keeps sword and dagger.
			engine.RegisterParametizedFilter<PathPrerequisite, Item>((prerequisite, item) => prerequisite.XmlSerializablePath == item.Kind);
			// The sorter argument is ignored, so any sorter name, such as "ByValue", sorts by
			// Value ascending.
			engine.RegisterParametizedSorter<string, Item>((sorter, items) => items.OrderBy(item => item.Value));
			const string Swords = "<From Source=\"Bags/Items\"><Where><PathPrerequisite>Sword</PathPrerequisite></Where></From>";

			XmlQuery query = Read<XmlQuery>(Swords);
			// Without a sorter the walk order stands; with ByValue, dagger (2) comes before sword
			// (3).
			Assert.Equal(new object[] { sword, dagger }, query.Execute(engine));
			query.SorterContainer = new XmlQuerySorter { Sorter = "ByValue" };
			Assert.Equal(new object[] { dagger, sword }, query.Execute(engine));
			// This query is read fresh and has no sorter, so First returns sword, the first match
			// in walk order.
			Assert.Equal(new object[] { sword }, Read<XmlQueryFirst>("<First>" + Swords + "</First>").Execute(engine));
			// Last over all four items gives shield; Limit 1 and 2 gives the items at zero-based
			// positions 1 and 2, axe and dagger.
			Assert.Equal(new object[] { shield }, Read<XmlQueryLast>("<Last><From Source=\"Bags/Items\"/></Last>").Execute(engine));
			Assert.Equal(new object[] { axe, dagger }, Read<XmlQueryLimit>("<Limit LimitMin=\"1\" LimitMax=\"2\"><From Source=\"Bags/Items\"/></Limit>").Execute(engine));
			// Any returns exactly one of the matches, either sword or dagger.
			Assert.Contains(Assert.Single(Read<XmlQueryAny>("<Any>" + Swords + "</Any>").Execute(engine)), new object[] { sword, dagger });
		}

		[Fact]
		public void AnUnknownKeywordRaisesInvalidQueryException()
		{
			Engine engine = new Engine();
			engine.RegisterEnumerable("Bags", keyword => new Bag[] { new Bag() });
			engine.RegisterParametizedEnumerable<Bag>("Items", bag => new Item[] { new Item() });

			// "Heroes" is not registered, and Items is registered only for a Bag, so a third
			// segment applied to an Item fails.
			Assert.Throws<InvalidQueryException>(() => Read<XmlQuery>("<From Source=\"Heroes\"/>").Execute(engine));
			Assert.Throws<InvalidQueryException>(() => Read<XmlQuery>("<From Source=\"Bags/Items/Items\"/>").Execute(engine));
		}
	}
}
