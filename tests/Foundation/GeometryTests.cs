/*
 * Checks the geometry helpers on plain numbers: an Arc's containment by angle and radius, and the
 * corner points of the unit hexagon. It also checks hexagon grid centres and the hexagon tests
 * against a segment, an infinite line and an arc, the last three around a hexagon centred at (10,
 * 10).
 */
using Cyrotor.Unity.Math;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GeometryTests
	{
		[Fact]
		public void ArcContainsPointsBetweenItsAnglesWithinItsRadius()
		{
			// The arc is centred at (1, 1), runs from 0 to π/2 radians and has radius 2. Point
			// (2.9, 1) lies 1.9 away at angle 0 and is inside, (3.1, 1) is 2.1 away and outside,
			// and points left of or below the centre fall outside the angles.
			var arc = new Arc(new Vector2(1f, 1f), 0f, Mathf.PI / 2f, 2f);
			Assert.True(arc.Contains(new Vector2(2f, 2f)));
			Assert.True(arc.Contains(new Vector2(2.9f, 1f)));
			Assert.False(arc.Contains(new Vector2(3.1f, 1f)));
			Assert.False(arc.Contains(new Vector2(0.5f, 2f)));
			Assert.False(arc.Contains(new Vector2(2f, 0.5f)));
		}

		[Fact]
		public void HexagonPointsAndGridPositions()
		{
			Assert.Equal(6, Hexagon.One.Points.Length);
			// The first corner lies on the unit circle at 30 degrees, at (√3/2, 0.5), and the next
			// corner is the top point at height 1.
			Assert.Equal(Mathf.Sqrt(3f) / 2f, Hexagon.One.Points[0].x, 4);
			Assert.Equal(0.5f, Hexagon.One.Points[0].y, 4);
			Assert.Equal(1f, Hexagon.One.Points[1].y, 4);
			float apothem = Hexagon.One.Apothem;
			// Cell (0, 0) is centred one apothem right and one unit up, and the next column steps
			// two apothems to 3a. The first odd row shifts x by one apothem to 2a and rises 1.5,
			// to y = 2.5.
			Assert.Equal(new Vector2(apothem, 1f), Hexagon.GetGeometryPosition(0, 0));
			Assert.Equal(3f * apothem, Hexagon.GetGeometryPosition(0, 1).x, 4);
			Vector2 oddRow = Hexagon.GetGeometryPosition(1, 0);
			Assert.Equal(2f * apothem, oddRow.x, 4);
			Assert.Equal(2.5f, oddRow.y, 4);
		}

		[Fact]
		public void HexagonIntersections()
		{
			Vector2 center = new Vector2(10f, 10f);
			// A segment crossing the centre hits, and so does one starting at it. A segment 2
			// above the centre misses, as does one ending a whole unit short of it.
			Assert.True(Helper.IsHexagonIntersectSegment(center, new Segment(new Vector2(8f, 10f), new Vector2(12f, 10f))));
			Assert.True(Helper.IsHexagonIntersectSegment(center, new Segment(new Vector2(10f, 10f), new Vector2(10.1f, 10f))));
			Assert.False(Helper.IsHexagonIntersectSegment(center, new Segment(new Vector2(8f, 12f), new Vector2(12f, 12f))));
			Assert.False(Helper.IsHexagonIntersectSegment(center, new Segment(new Vector2(8f, 10f), new Vector2(9f, 10f))));

			// Taken as infinite lines, y = 10.5 crosses the hexagon and y = 11.5 passes above it,
			// though both pairs of points lie far to the left.
			Assert.True(Helper.IsHexagonIntersectLine(center, new Segment(new Vector2(0f, 10.5f), new Vector2(1f, 10.5f))));
			Assert.False(Helper.IsHexagonIntersectLine(center, new Segment(new Vector2(0f, 11.5f), new Vector2(1f, 11.5f))));

			// An arc from (7, 10) spanning ±0.2 radians reaches the hexagon at radius 5 but not at
			// 1.5; an arc facing between 2 and 3 radians points away from it.
			Assert.True(Helper.IsHexagonIntersectArc(new Arc(new Vector2(7f, 10f), -0.2f, 0.2f, 5f), center));
			Assert.False(Helper.IsHexagonIntersectArc(new Arc(new Vector2(7f, 10f), -0.2f, 0.2f, 1.5f), center));
			Assert.False(Helper.IsHexagonIntersectArc(new Arc(new Vector2(7f, 10f), 2f, 3f, 5f), center));
		}
	}
}
