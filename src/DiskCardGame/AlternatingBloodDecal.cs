namespace DiskCardGame
{
    /// <summary>
    /// Hands out the two blood decals in turn, so cards merged one after another don't look alike.
    /// </summary>
    public static class AlternatingBloodDecal
    {
        private static int nextIndex;

        private const int NUM_DECALS = 2;

        /// <summary>
        /// "decal_blood_1", then "decal_blood_2", then "decal_blood_1" again.
        /// </summary>
        public static string GetBloodDecalId()
        {
            string id = "decal_blood_" + (nextIndex + 1);
            nextIndex = (nextIndex + 1) % NUM_DECALS;
            return id;
        }
    }
}
