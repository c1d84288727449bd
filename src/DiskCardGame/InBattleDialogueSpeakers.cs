/*
 * Returns the first serialized speaker whose Id matches the requested character.
 */
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace DiskCardGame;

public class InBattleDialogueSpeakers : Singleton<InBattleDialogueSpeakers>
{
    [SerializeField]
    private List<DialogueSpeaker> speakers;

    public DialogueSpeaker GetSpeaker(DialogueSpeaker.Character character)
    {
        return speakers.Find(x => x.Id == character);
    }
}
