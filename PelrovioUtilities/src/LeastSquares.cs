/*
 * Fits least-squares solutions by forming normal equations and solving them with one shared
 * Gaussian elimination routine. One overload finds the point (x, y) that best satisfies a set of
 * lines A·x + B·y = C. The other fits a six-parameter affine mapping from paired source points to
 * target points. Both build an augmented matrix whose last column holds the right-hand sides and
 * pass it to GaussElimination, which overwrites it and returns the unknowns in column order.
 */
using System;
using System.Collections.Generic;

namespace Pelrovio.Utilities
{
    public static class LeastSquares
    {
        /// <summary>
        /// Calculates coefficients of a \transformation using least squares method and the coefficients
        /// of the lines.
        /// </summary>
        /// <param name="list">The list.</param>
        public static double[] Calculate(List<LineCoeff> list)
        {
            // Sums for the 2×2 normal equations of minimizing Σ(A·x + B·y − C)². Example: lines x
            // = 1 (A=1, B=0, C=1) and y = 2 (A=0, B=1, C=2) give a=1, b=1, c=0, d=1, e=2 and the
            // result [1, 2].
            double a = 0, b = 0, c = 0, d = 0, e = 0;
            for (int i = 0; i < list.Count; i++)
            {
                a += list[i].A * list[i].A;
                b += list[i].B * list[i].B;
                c += list[i].A * list[i].B;
                d += list[i].A * list[i].C;
                e += list[i].B * list[i].C;
            }

            var varMat = new double[2, 3];
            varMat[0, 0] = a;
            varMat[0, 1] = c;
            varMat[1, 0] = c;
            varMat[1, 1] = b;
            varMat[0, 2] = d;
            varMat[1, 2] = e;

            return GaussElimination(2, varMat);
        }

        public static double[] Calculate(IList<MapWinGIS.Point> source, IList<MapWinGIS.Point> target)
        {
            // Points are paired by index, so mismatched counts return null instead of a result.
            if (source.Count != target.Count)
            {
                return null;
            }

            double sum3 = 0, sum6 = 0, sum9 = 0, sumx1x2 = 0, sumx1y2 = 0, sumy1x2 = 0;
            double sum1 = 0, sum4 = 0, sum7 = 0, sum2 = 0, sum5 = 0, sum8 = 0, sum10 = 0;

            var n = (double)source.Count;
            for (int i = 0; i < source.Count; i++)
            {
                sum2 = sum2 + source[i].x;
                sum5 = sum5 + source[i].y;
                sum7 = sum7 + target[i].x;
                sum10 = sum10 + target[i].y;
                sum9 = sum9 + (source[i].x * source[i].y);
                sum3 = sum3 + (source[i].x * source[i].x);
                sum6 = sum6 + (source[i].y * source[i].y);
                sumx1x2 = sumx1x2 + (source[i].x * target[i].x);
                sumx1y2 = sumx1y2 + (source[i].x * target[i].y);
                sumy1x2 = sumy1x2 + (source[i].y * target[i].x);
                sum8 = sum8 + (source[i].y * target[i].y);
            }

            sum1 = n;
            sum4 = sum2;

            // Rows 0–2 fit target.x = p0 + p1·x + p2·y and rows 3–5 fit target.y = p3 + p4·x +
            // p5·y. Both share the same 3×3 block of source sums, so the loop below copies that
            // block down the diagonal and zeroes the off-diagonal blocks; the result is [p0..p5].
            var varMat = new double[6, 7];

            varMat[0, 0] = sum1;
            varMat[0, 1] = sum2;
            varMat[0, 2] = sum5;
            varMat[1, 0] = sum4;
            varMat[1, 1] = sum3;
            varMat[1, 2] = sum9;
            varMat[2, 0] = sum5;
            varMat[2, 1] = sum9;
            varMat[2, 2] = sum6;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    varMat[i, j + 3] = 0;
                    varMat[i + 3, j] = 0;
                    varMat[i + 3, j + 3] = varMat[i, j];
                }
            }

            varMat[0, 6] = sum7;
            varMat[1, 6] = sumx1x2;
            varMat[2, 6] = sumy1x2;
            varMat[3, 6] = sum10;
            varMat[4, 6] = sumx1y2;
            varMat[5, 6] = sum8;

            return GaussElimination(6, varMat);
        }

        // Solves the augmented system 'a' of 'n' equations by Gaussian elimination
        // and back substitution; returns the 'n' unknowns.
       private static double[] GaussElimination(int n, double[,] a)
        {
            // Eliminates without row swapping, so every pivot a[i, i] must be nonzero. With
            // doubles a zero pivot produces infinities or NaN rather than an exception, for
            // example when all source points lie on one line.
            for (int i = 0; i < n - 1; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    double t = a[j, i] / a[i, i];
                    for (int k = i + 1; k < n + 1; k++)
                    {
                        a[j, k] = a[j, k] - t * a[i, k];
                    }
                    a[j, i] = 0;
                }
            }

            var b2 = new double[n];
            b2[n - 1] = a[n - 1, n] / a[n - 1, n - 1];

            for (int i = n - 2; i >= 0; i--)
            {
                double sum = 0;
                for (int j = i + 1; j < n; j++)
                    sum = sum + a[i, j] * b2[j];

                b2[i] = (a[i, n] - sum) / a[i, i];
            }

            return b2;
        }
    }
}
