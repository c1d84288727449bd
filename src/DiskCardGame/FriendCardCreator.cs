/*
 * Turns online friends into cards. Initialize builds a friend list and pads it with dummy friends.
 * Each NextFriendToCard call then turns the next friend into a card, returning null once the list
 * is used up. Initialize must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class FriendCardCreator
{
	private static int friendIndex;

	private static List<OnlineFriend> friends;

	public static void Initialize(int numFriends)
	{
		friends = OnlineFriends.GetAllFriends();
		List<OnlineFriend> dummyFriends = OnlineFriends.GetDummyFriends();
		// Adds dummies in order until there are numFriends, and stops early if the dummies run
		// out.
		while (friends.Count < numFriends && dummyFriends.Count > 0)
		{
			friends.Add(dummyFriends[0]);
			dummyFriends.RemoveAt(0);
		}
		friendIndex = -1;
	}

	public static CardInfo NextFriendToCard(int statPoints)
	{
		friendIndex++;
		if (friends.Count > friendIndex)
		{
			return FriendToCard(friends[friendIndex], statPoints);
		}
		return null;
	}

	private static CardInfo FriendToCard(OnlineFriend friend, int statPoints)
	{
		CardInfo cardByName = CardLoader.GetCardByName("!FRIENDCARD_BASE");
		cardByName.alternatePortrait = friend.avatar;
		CardModificationInfo item = CardInfoGenerator.CreateRandomizedAbilitiesStatsMod(ScriptableObjectLoader<AbilityInfo>.AllData.FindAll((AbilityInfo x) => x.metaCategories.Contains(AbilityMetaCategory.BountyHunter)), statPoints, 1, 1);
		item.nameReplacement = friend.name;
		// Integer division, so 5 stat points add 2 energy.
		item.energyCostAdjustment = statPoints / 2;
		cardByName.Mods.Add(item);
		return cardByName;
	}
}
