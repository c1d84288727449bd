/*
 * Adds no members to MapDataReader; only its type differs.
 */
namespace DiskCardGame
{
    public class PaperMapDataReader : MapDataReader
    {

    }
}
