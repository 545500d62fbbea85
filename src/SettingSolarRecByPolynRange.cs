namespace PridaLor
{
    /// <summary>
    /// Range layout of PV arrays; ProcessBar shows its progress.
    /// </summary>
    public class SettingSolarRecByPolynRange
    {
        /// <summary>
        /// Progress of the layout in percent (0–100), read by ProcessBar's timer.
        /// </summary>
        public static double processvalue;
    }
}
