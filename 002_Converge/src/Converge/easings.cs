using System;
using Xamarin.Forms;

namespace CubicBezierEasings
{
    public class easings
    {
        /// <summary>
        /// An easing that follows the cubic Bézier timing curve from (0,0) through the control points
        /// (x1,y1) and (x2,y2) to (1,1), as CSS's cubic-bezier does.
        /// </summary>
        public Easing bezier(double x1, double y1, double x2, double y2)
        {
            return new Easing(x =>
            {
                if (x <= 0 || x >= 1)
                {
                    return x <= 0 ? 0 : 1;
                }
                // Finds the curve parameter whose x is the given time, by bisection, then returns
                // the curve's y there.
                double low = 0, high = 1, t = x;
                for (int i = 0; i < 60; i++)
                {
                    t = (low + high) / 2;
                    if (curve(t, x1, x2) < x)
                    {
                        low = t;
                    }
                    else
                    {
                        high = t;
                    }
                }
                return curve(t, y1, y2);
            });
        }

        private static double curve(double t, double p1, double p2)
        {
            double u = 1 - t;
            return 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t;
        }
    }
}
