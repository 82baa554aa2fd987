/*
 * Stores a segment as two endpoints. Vector gives the unnormalized direction from the first
 * endpoint to the second, with the same length as the segment, and the hexagon tests in Helper
 * treat points on it as ExtremityPoint1 plus a multiple of Vector.
 */
using System;

using UnityEngine;

namespace Cyrotor.Unity.Math
{
    public struct Segment
    {
        #region Variables

        public Vector2 ExtremityPoint1;

        public Vector2 ExtremityPoint2;

        #endregion

        #region Constructors

        public Segment(Vector2 extremityPoint1, Vector2 extremityPoint2)
        {
            this.ExtremityPoint1 = extremityPoint1;
            this.ExtremityPoint2 = extremityPoint2;
        }

        #endregion

        #region Properties

        public Vector2 Vector
        {
            get
            {
                return this.ExtremityPoint2 - this.ExtremityPoint1;
            }
        }

        #endregion
    }
}
