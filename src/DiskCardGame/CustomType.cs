using System;

namespace DiskCardGame
{
    /// <summary>
    /// Finds a type of this game by namespace and name, for classes picked by a name held in data.
    /// </summary>
    public static class CustomType
    {
        /// <summary>
        /// Null when the game has no such type.
        /// </summary>
        public static Type GetType(string nameSpace, string typeName)
        {
            return typeof(CustomType).Assembly.GetType(nameSpace + "." + typeName);
        }
    }
}
