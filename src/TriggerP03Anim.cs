/*
 * Holding left Shift and pressing T makes P03AnimationController play its face-static animation
 * each time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using DiskCardGame;

public class TriggerP03Anim : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.T) && Input.GetKey(KeyCode.LeftShift))
        {
            P03AnimationController.Instance.PlayFaceStatic();
        }
    }
}
