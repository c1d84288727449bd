/*
 * Runs the resource drone, a table object with one row of cells and a gems module. It moves the
 * drone on or off the board, opens, closes and lights cells with animation, sound and flicker, and
 * attaches the gems module. Every managed update it previews the hovered card's cost by recoloring
 * cells and gems. Awake stores the resting position that every later move returns to. Start hides
 * the drone at once, and OpenCell and CloseAllCells share a count of open cells that CloseCell
 * reads.
 */
using Pixelplacement;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class ResourceDrone : Singleton<ResourceDrone>
    {
        /// <summary>
        /// Read-only access to the serialized gems module; SetOnBoard and AttachGemsModule switch
        /// its GameObject on and off.
        /// </summary>
        public GemsModule Gems
        {
            get { return this.gemsModule; }
        }

        private void Awake()
        {
            // Captured before Start lifts the drone, so SetOnBoard always offsets from the resting
            // point and never from wherever the transform currently sits.
            this.boardPosition = base.transform.position;
        }

        private void Start()
        {
            Singleton<ResourceDrone>.FindInstance();
            // Closes the cells and turns their emission off instantly. Then SetOnBoard(false,
            // true) snaps the drone 5 units up and deactivates it, so it begins off the board.
            this.CloseAllCells(true);
            this.SetAllCellsOn(false);
            this.SetOnBoard(false, true);
        }

        public override void ManagedUpdate()
        {
            // Runs each managed frame; the recolor pushes changes only when the hovered card
            // differs from last frame's.
            this.UpdateCellAndGemColors();
        }

        public void SetDroneAudioEnabled(bool audioEnabled)
        {
            this.droneAudioSource.enabled = audioEnabled;
        }

        public void SetEmissiveColor(Color c)
        {
            foreach (Renderer renderer in this.emissiveRenderers)
            {
                // Accessing Renderer.material gives each renderer its own material instance, so
                // only this drone's materials change.
                renderer.material.SetColor("_EmissionColor", c);
            }
        }

        public void ResetEmissiveColor()
        {
            this.SetEmissiveColor(this.baseEmissiveColor);
        }

        public void SetOnBoard(bool onBoard, bool immediate = false)
        {
            // Rechecked on every move, so the gems module shows only once the GemsModuleFetched
            // story event is completed.
            this.Gems.gameObject.SetActive(StoryEventsData.EventCompleted(StoryEvent.GemsModuleFetched));
            // For example, the off-board target is boardPosition + (0, 5, 0) and the on-board
            // target is boardPosition itself.
            Vector3 targetPosition = this.boardPosition + ((!onBoard) ? (Vector3.up * 5f) : Vector3.zero);
            if (onBoard)
            {
                // Activated before any tween so the drone is visible while it descends, with all
                // cells dark on arrival.
                base.gameObject.SetActive(true);
                this.SetAllCellsOn(false);
            }
            if (immediate)
            {
                base.transform.position = targetPosition;
                // An immediate move onto the board leaves the drone active; an immediate move off
                // snaps it up and deactivates it.
                if (!onBoard)
                {
                    base.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                // 1.5 s ease-in-out move; the completion callback sets active to onBoard, so a
                // drone moving off disappears only after reaching the top.
                Tween.Position(base.transform, targetPosition, 1.5f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
                {
                    base.gameObject.SetActive(onBoard);
                }, true);
            }
        }

        public void SetCellOn(int cellIndex, bool on, bool immediate = false)
        {
            // Both actions capture cellIndex and toggle the material's "_EMISSION" keyword; the
            // color is left unchanged.
            Action onAction = delegate
            {
                this.cellRenderers[cellIndex].material.EnableKeyword("_EMISSION");
            };
            Action offAction = delegate
            {
                this.cellRenderers[cellIndex].material.DisableKeyword("_EMISSION");
            };
            // The final state is applied first, so an immediate call needs no coroutine.
            if (on)
            {
                onAction();
            }
            else
            {
                offAction();
            }
            if (!immediate)
            {
                // The non-immediate path plays the replenish or deplete sound and then flickers
                // the cell between both actions.
                AudioController.Instance.PlaySound3D(on ? "resource_drone_replenish" : "resource_drone_deplete", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
                CustomCoroutine.FlickerSequence(onAction, offAction, on, on, 0.05f, 2, null);
            }
        }

        public void SetAllCellsOn(bool on)
        {
            for (int i = 0; i < this.cellRenderers.Count; i++)
            {
                // Always immediate, so lighting or darkening the whole row plays no sound and no
                // flicker per cell.
                this.SetCellOn(i, on, true);
            }
        }

        public void OpenCell(int cellIndex)
        {
            // Recorded even when no animation plays. For example, OpenCell(2) stores 3, so
            // CloseCell(0..2, false) will animate and CloseCell(3, false) will not.
            this.cellsOpen = cellIndex + 1;
            // The cap is ResourcesManager.MAX_ENERGY (6): OpenCell(6) stores 7 > 6 and plays
            // nothing, and an index past cellAnims does the same.
            if (cellIndex < this.cellAnims.Count && this.cellsOpen <= ResourcesManager.MAX_ENERGY)
            {
                AudioController.Instance.PlaySound3D("resource_drone_open_cell", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, new AudioParams.Repetition(0.1f, ""), null, null, false);
                this.cellAnims[cellIndex].Play("open");
                // Small 0.1-unit shake for 0.15 s around the current local position, to accompany
                // the open.
                Tween.Shake(base.transform, base.transform.localPosition, Vector3.one * 0.1f, 0.15f, 0f, Tween.LoopType.None, null, null, true);
            }
        }

        public void CloseCell(int cellIndex, bool immediate)
        {
            if (cellIndex < this.cellAnims.Count)
            {
                if (immediate)
                {
                    // Normalized time 1 on layer 0 jumps straight to the end of the close clip,
                    // regardless of cellsOpen.
                    this.cellAnims[cellIndex].Play("close", 0, 1f);
                    return;
                }
                // An animated close plays only for cells counted as open, so closed cells do not
                // replay the clip.
                if (cellIndex < this.cellsOpen)
                {
                    this.cellAnims[cellIndex].Play("close");
                }
            }
        }

        public void CloseAllCells(bool immediate = false)
        {
            for (int i = 0; i < this.cellAnims.Count; i++)
            {
                this.CloseCell(i, immediate);
            }
            // Zeroed after the loop because CloseCell still reads the old count while deciding
            // which cells animate.
            this.cellsOpen = 0;
        }

        public void AttachGemsModule()
        {
            this.anim.SetTrigger("attach_gems");
            // The module becomes visible 0.1 s after the attach trigger fires on the animator.
            CustomCoroutine.WaitThenExecute(0.1f, delegate
            {
                this.Gems.gameObject.SetActive(true);
            }, false);
        }

        private void UpdateCellAndGemColors()
        {
            // Rebuilt each frame with three entries indexed by (int)GemType 0..2: dark color if
            // the player lacks that gem, base color if they have it.
            this.colorsOfGems.Clear();
            for (int i = 0; i < 3; i++)
            {
                this.colorsOfGems.Add((!Singleton<ResourcesManager>.Instance.HasGem((GemType)i)) ? this.Gems.darkGemColor : this.Gems.baseGemColor);
            }
            PlayableCard playableCard = null;
            Color color = this.baseCellColor;
            int numCellsToColor = 0;
            // While hand inspection is locked the preview is skipped; playableCard stays null, so
            // all cells return to base color.
            if (!Singleton<PlayerHand>.Instance.InspectingLocked)
            {
                PlayableCard hoveredCard = Singleton<InteractionCursor>.Instance.CurrentInteractable as PlayableCard;
                if (hoveredCard != null)
                {
                    playableCard = hoveredCard;
                    // Colors as many cells as the energy cost. Cost 3 with 2 energy paints three
                    // cells invalid; cost 2 with 4 energy paints two highlighted.
                    if ((numCellsToColor = playableCard.EnergyCost) <= Singleton<ResourcesManager>.Instance.PlayerEnergy)
                    {
                        color = this.highlightedCellColor;
                    }
                    else
                    {
                        color = this.invalidCellColor;
                    }
                    // Each gem in the card's cost overrides its default color: highlighted if the
                    // player owns it, invalid otherwise.
                    foreach (GemType gemType in playableCard.Info.GemsCost)
                    {
                        if (Singleton<ResourcesManager>.Instance.HasGem(gemType))
                        {
                            this.colorsOfGems[(int)gemType] = this.Gems.highlightedGemColor;
                        }
                        else
                        {
                            this.colorsOfGems[(int)gemType] = this.Gems.invalidGemColor;
                        }
                    }
                }
            }
            // Colors are pushed only when the hovered card changes, including to or from null;
            // colors computed on other frames are discarded.
            if (playableCard != this.currentInspectedCard)
            {
                this.SetCellColors(numCellsToColor, color);
                this.Gems.SetGemColors(this.colorsOfGems, false);
            }
            this.currentInspectedCard = playableCard;
        }

        private void SetCellColors(int cellsToColor, Color c)
        {
            for (int i = 0; i < this.cellRenderers.Count; i++)
            {
                Renderer cell = this.cellRenderers[i];
                // Current emission is read so that only cells whose color would change are
                // flickered.
                Color currentColor = cell.material.GetColor("_EmissionColor");
                Color newColor = currentColor;
                if (i < cellsToColor)
                {
                    newColor = c;
                }
                else
                {
                    newColor = this.baseCellColor;
                }
                if (currentColor != newColor)
                {
                    // cell and newColor are declared inside the loop, so each iteration's closures
                    // keep their own renderer and color.
                    Action onAction = delegate
                    {
                        cell.material.SetColor("_EmissionColor", newColor);
                    };
                    Action offAction = delegate
                    {
                        cell.material.SetColor("_EmissionColor", this.darkCellColor);
                    };
                    // Flickers between darkCellColor and the new color, so only changed cells
                    // visibly blink.
                    CustomCoroutine.FlickerSequence(onAction, offAction, false, true, 0.05f, 2, null);
                }
            }
        }

        [SerializeField]
        private GemsModule gemsModule;

        [SerializeField]
        private Animator anim;

        [SerializeField]
        private AudioSource droneAudioSource;

        [SerializeField]
        private List<Animator> cellAnims;

        [SerializeField]
        private List<Renderer> cellRenderers;

        [SerializeField]
        private List<Renderer> emissiveRenderers;

        [SerializeField]
        private Color baseEmissiveColor;

        [SerializeField]
        private Color baseCellColor;

        [SerializeField]
        private Color highlightedCellColor;

        [SerializeField]
        private Color invalidCellColor;

        [SerializeField]
        private Color darkCellColor;

        /// <summary>
        /// Card whose preview was last applied, or null; compared each frame to detect a hover
        /// change.
        /// </summary>
        private PlayableCard currentInspectedCard;

        private Vector3 boardPosition;

        /// <summary>
        /// Number of cells recorded as open; set by OpenCell and reset to 0 by CloseAllCells.
        /// </summary>
        private int cellsOpen;

        /// <summary>
        /// Reused list of three gem colors passed to GemsModule.SetGemColors.
        /// </summary>
        private List<Color> colorsOfGems = new List<Color>();
    }
}
