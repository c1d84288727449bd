/*
 * Writes the save to file once, when this component's object starts.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class SaveOnStart : MonoBehaviour
	{
		private void Start()
		{
			SaveManager.SaveToFile(true);
		}
	}
}
