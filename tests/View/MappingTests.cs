/*
 * Builds a view mapping from XML and checks the object it makes, then checks debug drawing. The
 * prefab and diffuse texture are registered as resources under the paths the XML names. The
 * deserialized nodes are then traversed for a new simulation object. The resulting GameObject must
 * carry the node's name, a scale of 2 on each axis and the registered texture. A displayer then
 * draws one red line, and a DebugManager set to engine geometry must turn it into a child mesh.
 */
using System.IO;
using Cyrotor.Unity.Debug;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.View.Mapping;
using Cyrotor.Unity.View.Mapping.Xml;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MappingTests
	{
		private class LineDisplayer : MonoBehaviour, IDebugDisplayer
		{
			public void DrawDebug()
			{
				Cyrotor.Unity.Framework.Services.GetService<I3DDebugService>().DrawLine(Vector3.zero, Vector3.up, Color.red);
			}
		}

		[Fact]
		public void AViewMappingBuildsTheObjectsItDescribesAndTheDebugManagerDrawsIntoItsDisplayers()
		{
			ViewScene.Boot();
			GameObject prefab = new GameObject("Prefab");
			prefab.AddComponent<MeshRenderer>().material = new Material((Shader)null) { mainTexture = new Texture2D(1, 1) };
			Host.RegisterResource("Heroes/Knight", prefab);
			Texture2D diffuse = new Texture2D(1, 1);
			Host.RegisterResource("Textures/Knight_DIFF", diffuse);
			string xml = "<Mapping Name=\"Hero\"><Variation Weights=\"1\" Values=\"Heroes/Knight\"/>"
				+ "<GameObject Name=\"Body\" Prefab=\"Variation\"><Transform UniformScale=\"2\"/><Material Path=\"Textures\" Name=\"Knight\"/></GameObject></Mapping>";
			XmlMapping mapping = (XmlMapping)new Cyrotor.Xml.Serialization.XmlSerializer(typeof(XmlMapping)).Deserialize(System.Xml.XmlReader.Create(new StringReader(xml)));

			SimulationObjectTraversal traversal = new SimulationObjectTraversal { SimulationObject = new SimulationObject("Hero") };
			traversal.Traverse(mapping.Nodes, null);

			Assert.Equal("Body", traversal.GameObject.name);
			Assert.Equal(new Vector3(2f, 2f, 2f), traversal.GameObject.transform.localScale);
			Assert.Same(diffuse, traversal.GameObject.renderer.material.mainTexture);

			new GameObject("Displayer").AddComponent<LineDisplayer>();
			// The preset runs before Ignite starts, so the display method is set before the
			// manager first draws.
			DebugManager debug = ViewScene.Ignite<DebugManager>(manager => Scene.Set(manager, "debugDisplayMethod", DebugManager.DebugDisplayMethod.UnityEngineGeometry));
			Host.RunFrames(5);
			MeshFilter line = debug.GetComponentInChildren<MeshFilter>();
			// The mesh holds the line's two end points in the order they were drawn.
			Assert.Equal(new[] { Vector3.zero, Vector3.up }, line.mesh.vertices);
		}
	}
}
