using System;

namespace DiskCardGame;

/// <summary>
/// Special ability of the talking cards. It gives the card the talking behaviour of its speaker,
/// found by name: the card "Stoat_Talking" speaks through StoatTalkingCard. The stoat uses its
/// tutorial behaviours while the basic and then the bones tutorial are not yet completed.
/// </summary>
public class TalkingCardChooser : SpecialCardBehaviour
{
	private void Awake()
	{
		string speaker = base.Card.Info.name.Replace("_Talking", "");
		string behaviourName = speaker + "TalkingCard";
		if (speaker == DialogueEvent.Speaker.Stoat.ToString())
		{
			if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
			{
				behaviourName = "StoatTalkingCardTutorial";
			}
			else if (!StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
			{
				behaviourName = "StoatTalkingCardTutorial2";
			}
		}
		Type type = CustomType.GetType("DiskCardGame", behaviourName);
		if (type != null && base.GetComponent(type) == null)
		{
			base.gameObject.AddComponent(type);
		}
	}
}
