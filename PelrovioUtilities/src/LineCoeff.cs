namespace Pelrovio.Utilities
{
    /// <summary>
    /// Represents the coefficients in standard equation for a line
    /// </summary>
    public class LineCoeff
    {
        /// <summary>
        /// Represents standard equation for a line
        /// </summary>
        public double A;

        /// <summary>
        /// Represents standard equation for a line
        /// </summary>
        public double B;

        /// <summary>
        /// Represents standard equation for a line
        /// </summary>
        public double C;

        /// <summary>
        /// Weighting factor for least squares, based in distance
        /// </summary>
        public double Distance = 1;

        /// <summary>
        /// Divides the coefficient by ratio.
        /// </summary>
        /// <param name="ratio">The ratio.</param>
        public void DivideBy(double ratio)
        {
            // Scaling all three coefficients by the same ratio leaves the line A*x + B*y + C = 0
            // unchanged. A ratio of zero yields infinities or NaN rather than an exception.
            A /= ratio;
            B /= ratio;
            C /= ratio;
        }
    }
}
