namespace Com.Pelnerix.Swf
{
    /// <summary>
    /// State ids kept in PetData.States. 0 to 3 are the diseases (cough, tapeworm, flu, virus),
    /// 4 melancholy, 5 asleep, 6 to 8 the growth mushrooms, 9 frozen.
    /// </summary>
    public static class PetStates
    {
        /// <summary>
        /// Set on a pet that is not hatched yet; such a pet is not replayed.
        /// </summary>
        public const int Borned = 10;
        public const int SleepTime = 5;
        /// <summary>
        /// The disease caught by time (the virus).
        /// </summary>
        public const int Sick = 3;
        /// <summary>
        /// The tapeworm, caught by eating.
        /// </summary>
        public const int SickDiarrhea = 1;
    }
}
