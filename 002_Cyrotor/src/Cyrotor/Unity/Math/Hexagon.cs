/*
 * Describes a regular hexagon by its circumradius and derived measures, and maps grid cells to
 * hexagon centers. The constructor is private, so the unit instance One is the only hexagon.
 */
using System;
using UnityEngine;

namespace Cyrotor.Unity.Math
{
    public class Hexagon
    {
        public static readonly Hexagon One = new Hexagon(1.0f);

        private Hexagon(float radius)
        {
            this.Radius = radius;
            this.Side = 3f / 2f * this.Radius;
            this.Height = 2 * this.Radius;
            this.Width = Mathf.Sqrt(3f) * this.Radius;
            this.Apothem = this.Radius * Mathf.Cos(Mathf.PI / 6f);

            this.Points = new Vector2[6];
            for (int i = 0; i < 6; i++)
            {
                // Vertices start at 30 degrees and step counterclockwise by 60 degrees, so one
                // vertex points straight up.
                float angle = Mathf.PI / 6f + Mathf.PI / 3f * i;
                float xi = this.Radius * Mathf.Cos(angle);
                float yi = this.Radius * Mathf.Sin(angle);

                this.Points[i] = new Vector2(xi, yi);
            }
        }

        public float Apothem { get; private set; }

        public float Height { get; private set; }

        public Vector2[] Points { get; private set; }

        public float Radius { get; private set; }

        public float Side { get; private set; }

        public float Width { get; private set; }

        public static Vector2 GetGeometryPosition(short row, short column)
        {
            Vector2 result = new Vector2();

            Diagnostics.Assert(Hexagon.One != null);

            // Example for row 1, column 2: x = 2 * 2 * 0.866 + 0.866 + 0.866 (the odd-row shift) ≈
            // 5.20, and y = 1 * 1.5 + 1 = 2.5. Negative odd rows shift too, since -1 % 2 is -1.
            result.x += column * Hexagon.One.Apothem * 2.0f + Hexagon.One.Apothem;
            result.y += row * Hexagon.One.Side + Hexagon.One.Radius;

            if ((row % 2) != 0)
            {
                result.x += Hexagon.One.Apothem;
            }

            return result;
        }
    }
}
