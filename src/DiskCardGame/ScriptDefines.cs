namespace DiskCardGame
{
    /// <summary>
    /// Build flags for special builds (demos, trailer, beta, debug keys). All are off in the
    /// regular game; a demo start screen turns BITSUMMIT_DEMO on.
    /// </summary>
    public static class ScriptDefines
    {
        public static bool BETA_BUILD = false;

        public static bool BITSUMMIT_DEMO = false;

        public static bool DEBUG_KEYS_ENABLED = false;

        public static bool SPECIAL_TRAILER_BUILD = false;

        public static bool STEAM_DEMO = false;
    }
}
