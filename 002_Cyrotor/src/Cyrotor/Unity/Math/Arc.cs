/*
 * Models a circular sector given by a center, a radius, and start and end angles in radians, each
 * normalized into the range 0 to 2π when set. Each setter also caches what the queries need: the
 * unit direction of its angle, or the squared radius. Contains tests whether a point lies in the
 * sector. StartSegment and EndSegment give its two straight edges, which Helper uses to test
 * hexagons against the sector.
 */
using System;
using UnityEngine;

namespace Cyrotor.Unity.Math
{
    public class Arc
    {
        #region Variables

        private float endAngleInRad;
        private Vector2 endVector;
        private float radius;
        private float squareRadius;
        private float startAngleInRad;
        private Vector2 startVector;

        #endregion

        #region Constructors

        public Arc(Vector2 center, float startAngleInRad, float endAngleInRad, float radius)
        {
            this.Center = center;
            this.EndAngleInRad = endAngleInRad;
            this.StartAngleInRad = startAngleInRad;
            this.Radius = radius;
        }

        #endregion

        #region Properties

        public float AngleInRad
        {
            get
            {
                // Computed from the normalized angles, so it is negative when the sector wraps
                // past 0: start 5.5 and end 0.5 give -5.0.
                return endAngleInRad - startAngleInRad;
            }
        }

        public Vector2 Center { get; private set; }

        public float EndAngleInRad
        {
            get { return endAngleInRad; }
            private set
            {
                this.endAngleInRad = Helper.GetPositiveAngle(value);
                this.endVector = new Vector2(Mathf.Cos(this.endAngleInRad), Mathf.Sin(this.endAngleInRad));
            }
        }

        public Segment EndSegment
        {
            get
            {
                if (float.IsPositiveInfinity(this.radius) == true)
                {
                    // Return an infinite segment in this direction
                    return new Segment(this.Center, this.Center + (this.endVector * float.MaxValue));
                }

                return new Segment(this.Center, this.Center + (this.endVector * this.radius));
            }
        }

        public float Radius
        {
            get { return this.radius; }
            private set
            {
                this.radius = value;
                // The square is cached so that Contains can compare squared lengths without a
                // square root. An infinite radius gives an infinite square, so every distance
                // passes.
                this.squareRadius = Mathf.Pow(this.radius, 2.0f);
            }
        }

        public float StartAngleInRad
        {
            get { return this.startAngleInRad; }
            private set
            {
                this.startAngleInRad = Helper.GetPositiveAngle(value);
                this.startVector = new Vector2(Mathf.Cos(this.startAngleInRad), Mathf.Sin(this.startAngleInRad));
            }
        }

        public Segment StartSegment
        {
            get
            {
                if (float.IsPositiveInfinity(this.radius) == true)
                {
                    // Return an infinite segment in this direction
                    return new Segment(this.Center, this.Center + (this.startVector * float.MaxValue));
                }

                return new Segment(this.Center, this.Center + (this.startVector * this.radius));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The distance test includes the border. The angle test wraps around angle 0 when the start
        /// angle is above the end angle.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            var centerToPoint = point - this.Center;
            if (centerToPoint.sqrMagnitude > this.squareRadius)
            {
                return false;
            }

            // Atan2 returns -π to π, and the result is normalized like the bounds before
            // comparing. A point at the center gets angle 0, so it counts only when 0 lies within
            // the sector.
            var angle = Helper.GetPositiveAngle(Mathf.Atan2(centerToPoint.y, centerToPoint.x));
            if (this.StartAngleInRad > this.EndAngleInRad)
            {
                // Example: with start 5.5 and end 0.5, a point at 0.2 passes the second test, and
                // a point at 3.0 fails both tests.
                return angle >= this.StartAngleInRad || angle <= this.EndAngleInRad;
            }

            return angle >= this.StartAngleInRad && angle <= this.EndAngleInRad;
        }

        public override string ToString()
        {
            return string.Format("Arc: center={0} start angle={1} end angle={2} radius={3}.", this.Center, this.startAngleInRad, this.endAngleInRad, this.radius);
        }

        #endregion
    }
}
