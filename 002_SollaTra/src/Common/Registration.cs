namespace SollaTra.Common
{
    /// <summary>
    /// The licence state of the program. It starts unregistered: a registration id below 1 is
    /// the trial.
    /// </summary>
    public static class Registration
    {
        public static int _PGregistrationid = 0;
    }
}
