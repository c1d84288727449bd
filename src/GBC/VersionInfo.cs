using UnityEngine;

namespace GBC
{
    /// <summary>
    /// The game's version label, held in an asset.
    /// </summary>
    public class VersionInfo : ScriptableObject
    {
        public string version;
    }
}
