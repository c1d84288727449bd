/*
 * Component with no members of its own. It serves as the cell contents of NavigationGrid, which
 * matches zones by identity and by GameObject name.
 */
using Sirenix.OdinInspector;

public class NavigationZone : SerializedMonoBehaviour
{
}
