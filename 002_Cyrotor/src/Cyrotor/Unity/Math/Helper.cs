/*
 * Provides 2D geometry for a grid of unit hexagons: angle utilities in radians, and hit tests of a
 * hexagon against a line, a segment or an Arc. Every hexagon test uses the shared Hexagon.One
 * shape moved to the given center, so each test assumes unit size. The angle tests convert to
 * degrees because Mathf.DeltaAngle returns the shortest signed difference between two angles in
 * degrees.
 */
using System;

using UnityEngine;

namespace Cyrotor.Unity.Math
{
    public static class Helper
    {
        #region Constants

        public const float TwoPi = 6.2831855f;

        #endregion

        #region Methods

        // more: http://mathworld.wolfram.com/Determinant.html
        public static float Determinant(Vector2 vector1, Vector2 vector2)
        {
            // The z part of the 2D cross product: positive when vector2 turns counterclockwise
            // from vector1, negative when it turns clockwise, and zero when the two are parallel.
            return vector1.x * vector2.y - vector1.y * vector2.x;
        }

        /// <summary>
        /// Finds the pair of angles furthest apart the short way around the circle and returns them
        /// ordered by raw value. Example: 0.1, 1.0 and 3.0 radians differ by about 52, 166 and 115
        /// degrees, so 0.1 and 3.0 win. A single angle is returned twice, and on ties the first
        /// pair found is kept.
        /// </summary>
        public static void GetAngleExtremities(float[] angles, out float minValueExtremity, out float maxValueExtremity)
        {
            if (angles == null || angles.Length == 0)
            {
                throw new ArgumentException("angles must be a valid array of angles.", "angles");
            }

            float fromExtremity = angles[0];
            float toExtremity = angles[0];

            float maxValue = 0.0f;
            for (int i = 0; i < angles.Length; i++)
            {
                for (int j = i + 1; j < angles.Length; j++)
                {
                    float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(angles[i] * Mathf.Rad2Deg, angles[j] * Mathf.Rad2Deg));
                    if (deltaAngle > maxValue)
                    {
                        maxValue = deltaAngle;
                        fromExtremity = angles[i];
                        toExtremity = angles[j];
                    }
                }
            }

            minValueExtremity = Mathf.Min(fromExtremity, toExtremity);
            maxValueExtremity = Mathf.Max(fromExtremity, toExtremity);
        }

        public static float GetPositiveAngle(float angleInRad)
        {
            // Floor rounds negatives down as well, so -1 becomes -1 + 2π ≈ 5.28 and 7 becomes 7 -
            // 2π ≈ 0.72.
            var nbFullCircleToRemove = Mathf.FloorToInt(angleInRad / Helper.TwoPi);

            return angleInRad - (nbFullCircleToRemove * Helper.TwoPi);
        }

        public static bool IsAngleBewteen(float extremity1, float extremity2, float angle)
        {
            // True when the angle is no further from either extremity than the extremities are
            // from each other, ends included, which selects the shorter arc between them. Example:
            // extremities 0 and 90 degrees accept 45 but reject 180.
            float maxDeltaAngle = Mathf.Abs(Mathf.DeltaAngle(extremity1 * Mathf.Rad2Deg, extremity2 * Mathf.Rad2Deg));
            float deltaAnlge1 = Mathf.Abs(Mathf.DeltaAngle(angle * Mathf.Rad2Deg, extremity1 * Mathf.Rad2Deg));
            float deltaAnlge2 = Mathf.Abs(Mathf.DeltaAngle(angle * Mathf.Rad2Deg, extremity2 * Mathf.Rad2Deg));

            return deltaAnlge1 <= maxDeltaAngle && deltaAnlge2 <= maxDeltaAngle;
        }

        public static bool IsHexagonIntersectArc(Arc arc, Vector2 hexagonCenter)
        {
            // Either straight edge crossing the hexagon is enough. Otherwise a vertex must lie
            // inside the sector, which also catches a hexagon lying wholly inside it.
            if (Helper.IsHexagonIntersectSegment(hexagonCenter, arc.StartSegment) == true ||
                Helper.IsHexagonIntersectSegment(hexagonCenter, arc.EndSegment) == true)
            {
                return true;
            }

            for (int i = 0; i < Hexagon.One.Points.Length; i++)
            {
                var vertex = hexagonCenter + Hexagon.One.Points[i];
                if (arc.Contains(vertex) == true)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsHexagonIntersectLine(Vector2 hexagonCenter, Segment lineSegment)
        {
            Vector2 aDir = lineSegment.Vector;
            // Only ExtremityPoint1 and the direction are used, so the segment acts as an infinite
            // line. The first vertex fixes a reference side; any vertex on the line or on the
            // other side means the line cuts the hexagon.
            Vector2 aVec = hexagonCenter + Hexagon.One.Points[0] - lineSegment.ExtremityPoint1;

            float determinant = Helper.Determinant(aDir, aVec);
            int determinantSign = determinant > 0 ? 1 : (determinant < 0) ? -1 : 0;

            if (determinantSign == 0)
            {
                return true;
            }

            for (int i = 1; i < Hexagon.One.Points.Length; i++)
            {
                aVec = hexagonCenter + Hexagon.One.Points[i] - lineSegment.ExtremityPoint1;

                determinant = Helper.Determinant(aDir, aVec);
                int sign = determinant > 0 ? 1 : (determinant < 0) ? -1 : 0;

                if ((sign == 0) || (sign != determinantSign))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsHexagonIntersectSegment(Vector2 hexagonCenter, Segment segment)
        {
            const float epsilon = 1e-8f;
            // Clips the points ExtremityPoint1 + t * Vector, for t from 0 to 1, against each edge
            // in turn. The vertices run counterclockwise, so a point is inside an edge when N - t
            // * D ≥ 0. Edges with D < 0 raise the entry bound tE, edges with D > 0 lower the exit
            // bound tL, and the segment hits while tE ≤ tL.
            double tE = 0.0;
            double tL = 1.0;

            Vector2 aDir = segment.Vector;

            for (int i = 0; i < Hexagon.One.Points.Length; i++)
            {
                int j = (i + 1) % Hexagon.One.Points.Length;

                Vector2 ei = hexagonCenter + Hexagon.One.Points[i];
                Vector2 eVec = (Hexagon.One.Points[j] - Hexagon.One.Points[i]);
                Vector2 lVec = segment.ExtremityPoint1 - ei;

                float N = Helper.Determinant(eVec, lVec);
                float D = -Helper.Determinant(eVec, aDir); // aX * eY - aY * eX;

                // A zero-length segment lands here on every edge, so it hits only when its point
                // lies inside or on the hexagon.
                if (Mathf.Abs(D) < epsilon)
                {
                    // Segment is parallel to hexagon edge.
                    if (N < 0)
                    {
                        // Segment is outside of hexagon edge
                        return false;
                    }
                    continue;
                }

                float t = N / D;
                if (D < 0)
                {
                    if (t > tE)
                    {
                        tE = t;
                        if (tE > tL)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (t < tL)
                    {
                        tL = t;
                        if (tL < tE)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
