/*
 * Opens the collection book UI when the player interacts with this volume, unless that UI is
 * already showing.
 */
namespace GBC
{
    public class CollectionBookVolume : PlayerCollisionVolume
    {
        [UnityEngine.SerializeField]
        private CollectionBookUI ui;
        
        protected override void OnPlayerInput()
        {
            if (!ui.Active)
            {
                ui.Show();
            }
        }
    }
}
