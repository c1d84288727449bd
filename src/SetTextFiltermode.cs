/*
 * Sets the renderer's main texture to point filtering on every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetTextFiltermode : MonoBehaviour
{
	void Update()
	{
		GetComponent<Renderer>().material.GetTexture("_MainTex").filterMode = FilterMode.Point;
	}
}
