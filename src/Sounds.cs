namespace Xerath
{
    /// <summary>
    /// Names of the Wwise events in Xerath.bnk that the states post; each constant is the event's own name.
    /// </summary>
    internal static class Sounds
    {
        public const string Play_Xerath_Music = "Play_Xerath_Music";
        public const string Play_Xerath_Q_Cast = "Play_Xerath_Q_Cast";
        public const string Play_Xerath_Q_Loop = "Play_Xerath_Q_Loop";
        public const string Play_Xerath_W_Cast = "Play_Xerath_W_Cast";
    }
}
