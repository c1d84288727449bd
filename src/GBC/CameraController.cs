/*
 * Places the camera on a room and keeps that placement in the save slot of one of four temples.
 * Start restores the saved position and room id through SetRoom, which moves the camera and writes
 * both values back. GetTempleSaveData maps the inspector-chosen PositionSaveData value to a temple
 * record, and maps NoSave to null.
 */
using UnityEngine;

namespace GBC
{
	public class CameraController : Singleton<CameraController>
	{
		private void Start()
		{
			// With NoSave no save record exists, so the camera keeps its scene position. Each call
			// re-runs the switch but returns the same record.
			if (this.GetTempleSaveData() != null)
			{
				this.SetRoom(this.GetTempleSaveData().cameraPosition, this.GetTempleSaveData().roomId);
			}
		}

		public void SetRoom(Vector2 roomPosition, string roomId)
		{
			// Only x and y change. The camera's own z is kept so its depth relative to the scene
			// stays the same.
			base.transform.position = new Vector3(roomPosition.x, roomPosition.y, base.transform.position.z);
			this.GetTempleSaveData().cameraPosition = roomPosition;
			this.GetTempleSaveData().roomId = roomId;
		}

		private TempleSaveData GetTempleSaveData()
		{
			// Any value outside the four temple cases, including NoSave, falls to default and
			// yields null.
			switch (this.positionSaveData)
			{
				case CameraController.PositionSaveData.Undead:
					return SaveData.Data.undeadTemple;
				case CameraController.PositionSaveData.Nature:
					return SaveData.Data.natureTemple;
				case CameraController.PositionSaveData.Tech:
					return SaveData.Data.techTemple;
				case CameraController.PositionSaveData.Wizard:
					return SaveData.Data.wizardTemple;
				default:
					return null;
			}
		}

		public CameraController.PositionSaveData positionSaveData;

		public enum PositionSaveData
		{
			NoSave,
			Undead,
			Nature,
			Tech,
			Wizard
		}
	}
}
