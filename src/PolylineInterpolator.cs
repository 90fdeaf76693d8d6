/*
 * Linearly interpolates a level along control points, using the first segment whose right end
 * reaches it.
 */
using System.Collections.Generic;
using System.Windows;

namespace Holders
{
    internal class PolylineInterpolator
    {
        #region Propiedades

        List<Point> puntos;
        #endregion


        #region Constructor
        public PolylineInterpolator(List<Point> controlPointList)
        {
            // Stored by reference, so later edits to the list change results.
            puntos = controlPointList;
        }
        #endregion
        
        #region Metodos
        /// <summary>
        /// Obtiene la interpolación del peq
        /// </summary>
        public float InterpolateAtLevel(float x)
        {
            // Returned when no point reaches x, including lists under two points.
            double valorSalida = 32.768f;

            for (int i = 1; i < puntos.Count; i += 1)
            {
                Point rightPoint = puntos[i];
                // A level left of the first point matches here at i = 1, extrapolating the first
                // segment.
                if (rightPoint.X >= x)
                {
                    Point leftPoint = puntos[i - 1];

                    double x1 = leftPoint.X;
                    double y1 = leftPoint.Y;
                    double x3 = rightPoint.X;
                    double y3 = rightPoint.Y;
                    double m = (y3 - y1) / (x3 - x1);

                    double x2 = x;
                    // Example: (0,0) to (10,20) gives m = 2, so x = 5 yields 10.
                    valorSalida = y1 + m * (x2 - x1);

                    break;
                }
            }

            return (float)valorSalida;
        }
        #endregion
    }
}
