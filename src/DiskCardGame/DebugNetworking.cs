/*
 * Logs in once at start, then maps number keys 1 to 4 to test calls against NetworkManager's
 * tele-card service: upload a new card, download one, mark the stored card as succeeded, and read
 * its status back. The id from the latest upload or download is kept in teleCardId, so keys 3 and
 * 4 act on whichever card was touched last and need key 1 or 2 to have succeeded first.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class DebugNetworking : ManagedBehaviour
    {
        /// <summary>
        /// Id from the most recent successful upload or download; it stays null until one of those
        /// callbacks runs.
        /// </summary>
        string teleCardId;
        void Start()
        {
            NetworkManager.Login(() => { Debug.Log("Logged In Successfully"); }, () => { Debug.Log("Log in FAILED"); });
        }


        public override void ManagedUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                TestUploadTeleCard();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                TestGetTeleCard();
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                TestSetStatus(NetworkManager.TeleCardStatus.PlayerSucceeded);
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                TestGetStatus();
            }
        }

        void TestUploadTeleCard()
        {
            BuildACardInfo info = new BuildACardInfo();
            info.Initialize();

            NetworkManager.UploadTeleCard(info, (id) => 
            {
                teleCardId = id;
                Debug.Log("Uploaded: " + id);
            }, ()=> { Debug.Log("Failed"); });
        }

        void TestGetTeleCard()
        {
            NetworkManager.ReceiveTeleCard((id, card) =>
            {
                teleCardId = id;
                Debug.Log("Downloaded: " + id);
            }, () => { Debug.Log("Download Failed"); });
        }

        void TestSetStatus(NetworkManager.TeleCardStatus status)
        {
            NetworkManager.SetTeleCardStatus(teleCardId, status, () => { Debug.Log("Set Status: " + status.ToString()); }, null);
        }

        void TestGetStatus()
        {
            NetworkManager.GetTeleCardStatus(teleCardId, (status) => { Debug.Log(status.ToString()); }, null);
        }

    }
}
