/*
 * Returns the loaded world asset whose name equals the id, or null.
 */
namespace DiskCardGame
{
	public class HoloMapDataLoader : ScriptableObjectLoader<HoloMapWorldData>
	{
		public static HoloMapWorldData GetWorldById(string id)
		{
			return ScriptableObjectLoader<HoloMapWorldData>.AllData.Find((HoloMapWorldData x) => x.name == id);
		}
	}
}
