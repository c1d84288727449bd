/*
 * Conveyor rider whose sprite shows its processing stage. Belt points call the Show methods to
 * switch between the dredged, materials, melted and stamped sprites. Stamping also lays a molten
 * overlay over the base sprite and fades it out.
 */
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class PartsRider : ConveyorBeltRider
    {
        public GameObject botPrefab;

        [SerializeField]
        private SpriteRenderer moltenLayer;

        [SerializeField]
        private Sprite partsSprite;

        [SerializeField]
        private Sprite materialsSprite;

        [SerializeField]
        private Sprite meltedSprite;

        [SerializeField]
        private Sprite dredgedSprite;

        public void ShowAsDredged()
        {
            GetComponent<SpriteRenderer>().sprite = dredgedSprite;
        }

        public void ShowAsMaterials()
        {
            GetComponent<SpriteRenderer>().sprite = materialsSprite;
        }

        public void ShowAsMelted()
        {
            GetComponent<SpriteRenderer>().sprite = meltedSprite;
        }

        public void ShowStamped()
        {
            GetComponent<SpriteRenderer>().sprite = partsSprite;

            moltenLayer.enabled = true;
            // One sort order above the base renderer, on the same sorting layer, keeps the overlay
            // drawn on top of it.
            moltenLayer.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
            moltenLayer.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            StartCoroutine(FadeMoltenLayer());
        }

        private IEnumerator FadeMoltenLayer()
        {
            // Alpha steps through 1.0, 0.8, 0.6, 0.4 and 0.2, each held for 2 seconds, and the
            // overlay is then disabled, 10 seconds in all.
            for (int i = 0; i < 5; i++)
            {
                Color c = moltenLayer.color;
                c.a = (5 - i) * 0.2f;
                moltenLayer.color = c;
                yield return new WaitForSeconds(2f);
            }

            moltenLayer.enabled = false;
        }
    }
}
