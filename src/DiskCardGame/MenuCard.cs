/*
 * Main-menu card that reports cursor enter, exit and selection to the MenuController and shows a
 * pixel border while hovered. It can be locked permanently or by story progress. A locked card
 * reports its locked title sprite, and from Awake it shows a glitched replacement object instead
 * of its own sprite and cursor trail. It keeps updating while the game is paused.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace DiskCardGame
{
    public class MenuCard : SlottableUIElement
		{
			public override bool UpdateWhenPaused { get => true; }
			
			public Sprite TitleSprite { get { return Locked ? lockedTitleSprite : titleSprite; } }
			public bool Locked
			{
				// Locked when permanently locked, when lockBeforeStoryEvent is set and storyEvent
				// is not completed, or when lockAfterStoryEvent is set and storyEventAfter is
				// completed. A card with only lockAfterStoryEvent set stays available until that
				// event completes, then locks.
				get
				{
					return permanentlyLocked || (lockBeforeStoryEvent && !StoryEventsData.EventCompleted(storyEvent)) || (lockAfterStoryEvent && StoryEventsData.EventCompleted(storyEventAfter));
				}
			}
			public MenuAction MenuAction { get { return menuAction; } }
			public string TitleText { get { return titleText; } }
			public string TitleLocId { get { return titleLocId; } }
			[SerializeField]
			private MenuAction menuAction;
			[SerializeField]
			private bool permanentlyLocked;

			[Header("Visuals")]
			[SerializeField]
			private Sprite titleSprite;
			[SerializeField]
			private string titleText;
			[SerializeField]
			private string titleLocId;
			[SerializeField]
			private SpriteRenderer pixelBorder;

			[Header("Story")] 
			[SerializeField]
			private bool lockBeforeStoryEvent;
			[SerializeField]
			private bool lockAfterStoryEvent;
			[ShowIf("lockBeforeStoryEvent")]
			[SerializeField]
			private StoryEvent storyEvent;
			[ShowIf("lockAfterStoryEvent")]
			[SerializeField]
			private StoryEvent storyEventAfter;
			[ShowIf("lockBeforeStoryEvent")]
			[SerializeField]
			private Sprite lockedTitleSprite;
			[ShowIf("lockBeforeStoryEvent")]
			[SerializeField]
			private GameObject glitchedCard;

			private Color defaultBorderColor;

			protected override void Awake()
			{
				base.Awake();
				// Caches the border's authored color before anything recolors it, so that
				// OnUnslotted can restore it.
				defaultBorderColor = pixelBorder.color;
				// Lock state is applied only here, so a card whose lock changes later keeps its
				// current look until SetGlitchedSpriteShown is called again.
				SetGlitchedSpriteShown(Locked);
			}

			public void SetGlitchedSpriteShown(bool shown)
			{
				if (glitchedCard != null)
				{
					glitchedCard.SetActive(shown);
				}

				// Requires SpriteRenderer and CursorTrailEffect components on the same object.
				GetComponent<SpriteRenderer>().enabled = !shown;
				GetComponent<CursorTrailEffect>().enabled = !shown;
			}

			public void SetBorderColor(Color c)
			{
				pixelBorder.color = c;
			}

			private void ResetBorderColor()
			{
				SetBorderColor(defaultBorderColor);
			}

			protected override void OnInteractionDisabled()
			{
				pixelBorder.gameObject.SetActive(false);
			}
			
			protected override void OnCursorEnter()
			{
				MenuController.Instance.OnCardCursorEntered(this);
				pixelBorder.gameObject.SetActive(true);
				MenuController.PlayMenuCrunchSound();
			}

			protected override void OnCursorExit()
			{
				MenuController.Instance.OnCardCursorExited(this);
				pixelBorder.gameObject.SetActive(false);
			}

			protected override void OnSelected()
			{
				MenuController.Instance.OnCardSelected(this);
			}

			protected override void OnUnslotted()
			{
				ResetBorderColor();
			}
		}
}
