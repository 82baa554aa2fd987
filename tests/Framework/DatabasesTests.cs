/*
 * Loads two temporary XML datatable files into the typed databases. The first commits as a
 * revision; the second overrides A, adds B and holds an entry whose integer attribute is not a
 * number. The failure is logged with the entry name and file path, and rolling back to the
 * committed revision restores A and drops B.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class DatabasesTests
	{
		/// <summary>
		/// An element read from XML: Name is a StaticString carried through the string-typed
		/// XmlSerializableName attribute, Value is an attribute and Tags is read from Tags/Tag
		/// elements.
		/// </summary>
		public class TestElement : IDatatableElement
		{
			[XmlIgnore]
			public StaticString Name { get; private set; }

			[XmlAttribute("Name")]
			public string XmlSerializableName
			{
				get { return this.Name; }
				set { this.Name = value; }
			}

			[XmlAttribute]
			public int Value { get; private set; }

			[XmlArray("Tags"), XmlArrayItem("Tag")]
			public string[] Tags { get; private set; }
		}

		private static string WriteFile(string text)
		{
			string path = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void ADatabaseFileWithAMalformedEntryIsReportedByNameAndTheDatabasesRollBackToTheRevisionBeforeThatModule()
		{
			UnityEngine.Host.Reset();
			new UnityEngine.GameObject("Application").AddComponent<Application>();
			List<string> errors = new List<string>();
			Diagnostics.MessageLogged += message => errors.Add(message.Message);
			string first = WriteFile("<Datatable><Element Name=\"A\" Value=\"1\"><Tags><Tag>x</Tag><Tag>y</Tag></Tags></Element></Datatable>");
			string second = WriteFile("<Datatable><Element Name=\"A\" Value=\"2\"/><Element Name=\"B\" Value=\"3\"/><Element Name=\"Broken\" Value=\"oops\"/></Datatable>");

			Assert.True(Databases.LoadDatabase<TestElement>(first));
			Databases.Commit();
			int revision = Databases.CurrentRevision;
			// LoadDatabase returns false because of 'Broken', yet one frame later A already reads
			// 2, so the valid entries were still applied.
			Assert.False(Databases.LoadDatabase<TestElement>(second));
			UnityEngine.Host.RunFrame();
			Assert.Equal(2, Databases.GetDatabase<TestElement>().GetValue("A").Value);

			// Returns to the revision taken right after the first file's commit.
			Databases.RollbackTo(revision);

			IDatabase<TestElement> database = Databases.GetDatabase<TestElement>();
			Assert.Contains(errors, error => error.Contains("'Broken'") && error.Contains(second));
			Assert.Equal(1, database.GetValue("A").Value);
			Assert.Equal(new[] { "x", "y" }, database.GetValue("A").Tags);
			Assert.False(database.ContainsKey("B"));
		}
	}
}
