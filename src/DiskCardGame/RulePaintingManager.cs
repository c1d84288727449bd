/*
 * Spawns and animates the rule paintings that circle the table. SpawnPainting puts a painting on
 * the next placement marker and gives it its own render camera and RenderTexture, which show a
 * CompositeRuleDisplayer copy of the rule. ManagedUpdate then moves every marker along an ellipse,
 * spaced evenly by the number of paintings made. The orbit advances each frame unless a spawn is
 * still settling or the cursor is over a painting.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame.CompositeRules;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class RulePaintingManager : Singleton<RulePaintingManager>
    {
        [Header("Orbit Params")]
        [SerializeField]
        private float orbitRadiusX = 10;

        [SerializeField]
        private float orbitRadiusZ = 5;

        [SerializeField]
        private float orbitSpeed = 2f;

        [Header("References")]
        [SerializeField]
        private Transform orbitParent;

        [SerializeField]
        private List<Transform> placementMarkers;

        [SerializeField]
        private GameObject renderCameraObject;

        [SerializeField]
        private RenderTexture baseRenderTexture;

        /// <summary>
        /// SpawnPainting needs this to be false, because it indexes placementMarkers by
        /// currentPlacement.
        /// </summary>
        public bool CreatedMaxRules => this.currentPlacement >= this.placementMarkers.Count;

        private List<GameObject> activePaintingCameras = new List<GameObject>();

        private int currentPlacement = 0;
        private float orbitValue = 0;
        private Vector3 baseOrbitPos;

        private bool orbitingPaused = false;

        private void Start()
        {
            // Stores the resting orbit position so SetPaintingsShown can raise the paintings and
            // bring them back.
            this.baseOrbitPos = this.orbitParent.localPosition;
        }

        public void SetPaintingsShown(bool shown)
        {
            // Hidden means raised 7 units above the resting position, easing in when hiding and
            // easing out when showing.
            Tween.LocalPosition(this.orbitParent, shown ? baseOrbitPos : baseOrbitPos + Vector3.up * 7f, 0.3f, 0f, shown ? Tween.EaseOut : Tween.EaseIn);
        }

        public IEnumerator SpawnPainting(CompositeBattleRule rule, float restartOrbitDelay = 1f)
        {
            this.orbitingPaused = true;
            
            GameObject painting = Instantiate(ResourceBank.Get<GameObject>("Prefabs/Environment/TableEffects/RulesPainting"), this.placementMarkers[this.currentPlacement]);
            painting.transform.localPosition = Vector3.zero;
            painting.transform.localRotation = Quaternion.identity;

            GameObject cam = Instantiate(this.renderCameraObject, this.transform);
            cam.SetActive(true);
            // Each camera copy sits 20 units further left than the one before; the third
            // painting's camera is 40 units left.
            cam.transform.position += Vector3.left * this.currentPlacement * 20;
            // Each painting gets its own RenderTexture, copied from the base one and set to point
            // filtering.
            RenderTexture tex = new RenderTexture(this.baseRenderTexture);
            tex.filterMode = FilterMode.Point;
            cam.GetComponentInChildren<Camera>().targetTexture = tex;
            painting.GetComponent<RulePainting>().AssignRenderTexture(tex);
            activePaintingCameras.Add(cam);

            cam.GetComponentInChildren<CompositeRuleDisplayer>().DisplayRule(rule);

            rule.painting = painting.transform;
            currentPlacement++;
            // Resets the orbit angle for the new spacing: with 2 paintings it becomes 360/2 + 180
            // = 360, with 3 it becomes 120 + 180 = 300.
            this.orbitValue = (360f / currentPlacement) + 180;

            SetPaintingsShown(true);

            yield return new WaitForSeconds(restartOrbitDelay);
            this.orbitingPaused = false;
        }

        public void ShowMostRecentPaintingCancelled()
        {
            if (activePaintingCameras.Count > 0)
            {
                // Shows the CancelX child on the newest camera and drops that camera from the
                // list, so a second call marks the one before it.
                activePaintingCameras[activePaintingCameras.Count - 1].transform.Find("CancelX").gameObject.SetActive(true);
                activePaintingCameras.RemoveAt(activePaintingCameras.Count - 1);
            }
        }

        public override void ManagedUpdate()
        {
            if (currentPlacement > 0)
            {
                // Covers all markers, empty ones too, spaced 360/currentPlacement degrees apart:
                // with 3 paintings the offsets are 0, 120 and 240, and a fourth marker would get
                // 360.
                for (int i = 0; i < placementMarkers.Count; i++)
                {
                    float offset = (360f / currentPlacement) * i;
                    UpdateMarkerOrbit(placementMarkers[i], this.orbitValue + offset);
                }
            }

            if (!orbitingPaused && !MousingOverPainting())
            {
                this.orbitValue += Time.deltaTime * orbitSpeed;
            }
        }

        private bool MousingOverPainting()
        {
            // Converts the hovered interactable's RulePainting to a bool; the result is false when
            // nothing is hovered or the interactable has no RulePainting.
            return Singleton<InteractionCursor>.Instance.CurrentInteractable?.GetComponent<RulePainting>();
        }

        private void UpdateMarkerOrbit(Transform marker, float alpha)
        {
            // Angle 0 gives (0, 0, orbitRadiusZ) and 90 gives (orbitRadiusX, 0, 0), tracing an
            // ellipse in the parent's XZ plane.
            Vector3 targetPos = new Vector3(
                orbitRadiusX * Mathf.Sin(Mathf.Deg2Rad * alpha),
                0,
                orbitRadiusZ * Mathf.Cos(Mathf.Deg2Rad * alpha)
            );
            // Eases toward the target instead of snapping, so the jump in orbitValue after a spawn
            // turns into a glide.
            marker.localPosition = Vector3.Lerp(marker.localPosition, targetPos, Time.deltaTime * 10);
        }
    }
}
