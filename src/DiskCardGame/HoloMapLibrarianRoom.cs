/*
 * Shows the north door once the scroll is signed; otherwise it shows whichever scroll matches
 * whether the quill was found.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapLibrarianRoom : ManagedBehaviour
	{
		[SerializeField]
		private GameObject defaultScroll;

		[SerializeField]
		private GameObject quillFoundScroll;

		[SerializeField]
		private GameObject northDoorNode;

		private void Start()
		{
			northDoorNode.SetActive(Part3SaveData.Data.undeadTempleSignedScroll);
			// When the scroll is already signed, neither scroll object is changed here.
			if (!Part3SaveData.Data.undeadTempleSignedScroll)
			{
				defaultScroll.SetActive(!Part3SaveData.Data.foundUndeadTempleQuill);
				quillFoundScroll.SetActive(Part3SaveData.Data.foundUndeadTempleQuill);
			}
		}

		public void OnSignedScroll()
		{
			Part3SaveData.Data.undeadTempleSignedScroll = true;
			northDoorNode.SetActive(true);
		}
	}
}
