/*
 * Computes the pixel geometry for drawing one hexagonal cell of radius r turned by angle rad.
 * Change fills every public field in one pass, each point an offset from the cell center with Y
 * negated so screen Y grows downward. The order of steps matters: edge midpoints are built from
 * the corners, and reflection and inner points are built from the edge midpoints, so all fields
 * hold zeros until Change runs.
 */
using System;
using System.Drawing;

namespace HexaLines.GameObjects.Cells
{
    public class CellProps
    {
        public int Radius;
        public int TopHeight;
        public int CellWidth;
        public int InnerLineWidth;
        public int InnerBoldLineWidth;
        public int InnerShadowLineWidth;
        public int OuterLineWidth;
        public int OuterBoldLineWidth;
        /// <summary>
        /// Change puts new arrays into these three fields, so a reference taken earlier keeps the
        /// old points; ReflectionPoints is updated in place instead.
        /// </summary>
        public Point[] InnerPointsPosition = new Point[6];
        public Point[] OuterPointsPosition = new Point[6];
        public Point[] LinePointsPosition = new Point[6];
        public Point[] ReflectionPoints = new Point[2];
        public Point CenterOfBitmap = new Point();

        public void Change(int r, double rad)
        {
            this.Radius = r;
            this.TopHeight = r / 2;
            // Width across the flat sides is sqrt(3)·r. When rounding gives an odd number it moves
            // one pixel toward the exact value: r = 20 gives 34.64, rounds to 35 and drops to 34,
            // while r = 10 gives 17.32, rounds to 17 and rises to 18.
            this.CellWidth = Convert.ToInt32(Math.Sqrt(3) * r);

            if (this.CellWidth % 2 != 0)
            {
                if (this.CellWidth < (Math.Sqrt(3) * r))
                {
                    this.CellWidth++;
                }
                else if (this.CellWidth > (Math.Sqrt(3) * r))
                {
                    this.CellWidth--;
                }
            }

            // Corners go clockwise on screen, starting at the top at angle π/2 + rad and 60°
            // apart; Y uses −r because screen Y points down.
            this.LinePointsPosition = new Point[6];
            this.LinePointsPosition[0].X = (Convert.ToInt32(Math.Cos(Math.PI / 2 + rad) * r));
            this.LinePointsPosition[0].Y = (Convert.ToInt32(Math.Sin(Math.PI / 2 + rad) * (-r)));
            this.LinePointsPosition[1].X = (Convert.ToInt32(Math.Cos(Math.PI / 6 + rad) * r));
            this.LinePointsPosition[1].Y = (Convert.ToInt32(Math.Sin(Math.PI / 6 + rad) * (-r)));
            // With no rotation the other corners are mirrored from corners 0 and 1, so the rounded
            // hexagon stays exactly symmetric. For r = 20 this gives (0,−20), (17,−10), (17,10),
            // (0,20), (−17,10), (−17,−10). Any nonzero rad takes the trigonometric branch.
            if (rad == 0)
            {
                this.LinePointsPosition[2].X = (this.LinePointsPosition[1].X);
                this.LinePointsPosition[2].Y = (-this.LinePointsPosition[1].Y);
                this.LinePointsPosition[3].X = (this.LinePointsPosition[0].X);
                this.LinePointsPosition[3].Y = (-this.LinePointsPosition[0].Y);
                this.LinePointsPosition[4].X = (-this.LinePointsPosition[2].X);
                this.LinePointsPosition[4].Y = (this.LinePointsPosition[2].Y);
                this.LinePointsPosition[5].X = (-this.LinePointsPosition[1].X);
                this.LinePointsPosition[5].Y = (this.LinePointsPosition[1].Y);
            }
            else
            {
                this.LinePointsPosition[2].X = (Convert.ToInt32(Math.Cos(11 * Math.PI / 6 + rad) * r));
                this.LinePointsPosition[2].Y = (Convert.ToInt32(Math.Sin(11 * Math.PI / 6 + rad) * (-r)));
                this.LinePointsPosition[3].X = (Convert.ToInt32(Math.Cos(3 * Math.PI / 2 + rad) * r));
                this.LinePointsPosition[3].Y = (Convert.ToInt32(Math.Sin(3 * Math.PI / 2 + rad) * (-r)));
                this.LinePointsPosition[4].X = (Convert.ToInt32(Math.Cos(7 * Math.PI / 6 + rad) * r));
                this.LinePointsPosition[4].Y = (Convert.ToInt32(Math.Sin(7 * Math.PI / 6 + rad) * (-r)));
                this.LinePointsPosition[5].X = (Convert.ToInt32(Math.Cos(5 * Math.PI / 6 + rad) * r));
                this.LinePointsPosition[5].Y = (Convert.ToInt32(Math.Sin(5 * Math.PI / 6 + rad) * (-r)));
            }

            this.OuterPointsPosition = new Point[6];
            // Midpoint i lies on the edge that ends at corner i, so midpoint 0 sits between
            // corners 5 and 0. Without rotation the upper midpoints use rounded-up quarters of
            // CellWidth and of R + TopHeight, so r = 20 gives (−9,−15), (9,−15), (17,0), (8,15),
            // (−8,15), (−17,0).
            if (rad == 0)
            {
                this.OuterPointsPosition[0].X = -(int)Math.Ceiling(((double)this.CellWidth / 4));
                this.OuterPointsPosition[0].Y = -(int)Math.Ceiling((double)(this.Radius + this.TopHeight) / 2);
                this.OuterPointsPosition[1].X = -this.OuterPointsPosition[0].X;
                this.OuterPointsPosition[1].Y = this.OuterPointsPosition[0].Y;
                this.OuterPointsPosition[2].X = (this.LinePointsPosition[1].X + this.LinePointsPosition[2].X) / 2;
                this.OuterPointsPosition[2].Y = (this.LinePointsPosition[1].Y + this.LinePointsPosition[2].Y) / 2;
                this.OuterPointsPosition[3].X = this.OuterPointsPosition[0].X + this.CellWidth / 2;
                this.OuterPointsPosition[3].Y = this.OuterPointsPosition[0].Y + this.Radius + this.TopHeight;
                this.OuterPointsPosition[4].X = this.OuterPointsPosition[1].X - this.CellWidth / 2;
                this.OuterPointsPosition[4].Y = this.OuterPointsPosition[1].Y + this.Radius + this.TopHeight;
                this.OuterPointsPosition[5].X = -this.OuterPointsPosition[2].X;
                this.OuterPointsPosition[5].Y = this.OuterPointsPosition[2].Y;
            }
            else
            {
                this.OuterPointsPosition[0].X = (this.LinePointsPosition[5].X + this.LinePointsPosition[0].X) / 2;
                this.OuterPointsPosition[0].Y = (this.LinePointsPosition[5].Y + this.LinePointsPosition[0].Y) / 2;
                for (int i = 0; i < 5; i++)
                {
                    this.OuterPointsPosition[i + 1].X = (this.LinePointsPosition[i].X + this.LinePointsPosition[i + 1].X) / 2;
                    this.OuterPointsPosition[i + 1].Y = (this.LinePointsPosition[i].Y + this.LinePointsPosition[i + 1].Y) / 2;
                }
            }

            // Each reflection point is halfway between a corner and an edge midpoint: corner 0
            // with midpoint 1, and corner 3 with midpoint 4. With the r = 20 values above they are
            // (4,−17) and (−4,17), because integer division truncates toward zero.
            this.ReflectionPoints[0].X = (this.OuterPointsPosition[1].X + this.LinePointsPosition[0].X) / 2;
            this.ReflectionPoints[0].Y = (this.OuterPointsPosition[1].Y + this.LinePointsPosition[0].Y) / 2;
            this.ReflectionPoints[1].X = (this.OuterPointsPosition[4].X + this.LinePointsPosition[3].X) / 2;
            this.ReflectionPoints[1].Y = (this.OuterPointsPosition[4].Y + this.LinePointsPosition[3].Y) / 2;

            this.InnerPointsPosition = new Point[6];
            for (int i = 0; i <= 5; i++)
            {
                // Halving truncates toward zero, so a midpoint at (−9,−15) becomes (−4,−7).
                this.InnerPointsPosition[i].X = this.OuterPointsPosition[i].X / 2;
                this.InnerPointsPosition[i].Y = this.OuterPointsPosition[i].Y / 2;
            }

            this.OuterLineWidth = 1;
            this.OuterBoldLineWidth = 2;
            // The inner line is never thinner than 2. The bold width takes (r/4 − inner) toward
            // zero to an even number, so it stays wider than the inner line by an even count of at
            // least 2. For r = 20: inner 3, bold max(5, 5) = 5, shadow (int)(1.6·5) = 8.
            this.InnerLineWidth = Math.Max(2, r / 6);
            this.InnerBoldLineWidth = Math.Max(this.InnerLineWidth + 2, (((((r / 4) - this.InnerLineWidth) / 2) * 2) + this.InnerLineWidth));
            this.InnerShadowLineWidth = (int)(1.6f * this.InnerBoldLineWidth);

            // The center sits half a bold outer line past the radius on both axes, so a radius-20
            // cell centers at (21,21).
            this.CenterOfBitmap = new Point(this.Radius + this.OuterBoldLineWidth / 2, this.Radius + this.OuterBoldLineWidth / 2);
        }
    }
}
