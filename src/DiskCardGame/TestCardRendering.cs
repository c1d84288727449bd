/*
 * After a two-second wait, gives each serialized card the info at its position in the infos list.
 * A card listed twice gets the info at its first position, because IndexOf finds that one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class TestCardRendering : ManagedBehaviour
{
    [SerializeField]
    private List<PlayableCard> playableCards;
    [SerializeField]
    private List<CardInfo> infos;

    private void Start()
    {
        StartCoroutine(TestMultipleSimultaneousRenders());
    }

    private IEnumerator TestMultipleSimultaneousRenders()
    {
        yield return new WaitForSeconds(2f);
        foreach (PlayableCard card in playableCards)
        {
            card.SetInfo(infos[playableCards.IndexOf(card)]);
        }
        yield break;
    }
}
