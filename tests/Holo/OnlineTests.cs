/*
 * Exercises the online card exchange through NetworkManager against a Parse back end: logging in,
 * uploading a built card, and receiving another player's card and moving it through its statuses.
 * The file also checks how a friend portrait picks its adornment. Calls take success and failure
 * callbacks whose results are read right after each call, so the tests expect the calls to finish
 * before returning. PlantTeleCard writes a row straight to the back end to stand for another
 * player's upload.
 */
using System.Threading.Tasks;
using DiskCardGame;
using Parse;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class OnlineTests : EngineTest
    {
        /// <summary>
        /// Another player's upload, as the back end holds it.
        /// </summary>
        private static string PlantTeleCard(int attack, int health, int energy, int ability, int name)
        {
            ParseObject card = new ParseObject("TeleCard");
            card["creator"] = "SomeoneElse";
            // An empty receiver with status Sent is the state that the receive call below claims.
            card["receiver"] = "";
            card["status"] = (int)NetworkManager.TeleCardStatus.Sent;
            card["attack"] = attack;
            card["health"] = health;
            card["energy"] = energy;
            card["ability1"] = ability;
            card["name1"] = name;
            // The save is waited on so that the object id exists when it is returned.
            card.SaveAsync().Wait();
            return card.ObjectId;
        }

        [Fact]
        public void ANewUserSignsUpSendsACardAndClaimsAStrangersCardWithItsValuesClamped()
        {
            bool loggedIn = false;
            NetworkManager.Login(() => loggedIn = true, null);
            Assert.True(loggedIn);

            BuildACardInfo mine = new BuildACardInfo();
            mine.Initialize();
            mine.mod.attackAdjustment = 2;
            string sentId = null;
            NetworkManager.UploadTeleCard(mine, id => sentId = id, null);
            NetworkManager.TeleCardStatus? status = null;
            NetworkManager.GetTeleCardStatus(sentId, s => status = s, null);
            Assert.Equal(NetworkManager.TeleCardStatus.Sent, status);

            // The planted values (12 attack, 0 health, 9 energy, ability 99, name 50) come back as
            // 9, 1, 6, the last valid ability and name index 10, so each is clamped to its range.
            string plantedId = PlantTeleCard(12, 0, 9, 99, 50);
            string receivedId = null;
            BuildACardInfo received = null;
            NetworkManager.ReceiveTeleCard((id, card) => { receivedId = id; received = card; }, null);

            Assert.Equal(plantedId, receivedId);
            Assert.Equal(9, received.mod.attackAdjustment);
            Assert.Equal(1, received.mod.healthAdjustment);
            Assert.Equal(6, received.mod.energyCostAdjustment);
            Assert.Equal(BuildACardInfo.GetValidAbilities()[BuildACardInfo.GetValidAbilities().Count - 1], received.mod.abilities[0]);
            Assert.Equal(10, received.nameIndices[0]);
            // Receiving marks the planted card PlayerReceived.
            NetworkManager.GetTeleCardStatus(plantedId, s => status = s, null);
            Assert.Equal(NetworkManager.TeleCardStatus.PlayerReceived, status);

            string again = null;
            // A second receive hands back the same card, and the Played status set afterwards is
            // read back.
            NetworkManager.ReceiveTeleCard((id, card) => again = id, null);
            Assert.Equal(plantedId, again);
            NetworkManager.SetTeleCardStatus(plantedId, NetworkManager.TeleCardStatus.Played, null, null);
            NetworkManager.GetTeleCardStatus(plantedId, s => status = s, null);
            Assert.Equal(NetworkManager.TeleCardStatus.Played, status);
        }

        [Fact]
        public void WithNoStrangersCardsLeftReceivingFailsAndTheSameDeviceLogsBackIn()
        {
            NetworkManager.Login(null, null);
            BuildACardInfo mine = new BuildACardInfo();
            mine.Initialize();
            NetworkManager.UploadTeleCard(mine, null, null);

            bool failed = false;
            // Receiving reports failure through its second callback.
            NetworkManager.ReceiveTeleCard((id, card) => { }, () => failed = true);
            Assert.True(failed);

            bool loggedIn = false;
            // Logging in again from the same device succeeds.
            NetworkManager.Login(() => loggedIn = true, () => { });
            Assert.True(loggedIn);
        }

        [Fact]
        public void AFriendsAdornmentDependsOnlyOnTheLengthOfTheName()
        {
            OnlineFriendPortrait portrait = Make<OnlineFriendPortrait>("Portrait", p =>
            {
                Set(p, "avatarRenderer", p.gameObject.AddComponent<SpriteRenderer>());
                Set(p, "adornmentRenderer", new GameObject("Adornment").AddComponent<SpriteRenderer>());
                // Five adornment sprites are available to pick from.
                Set(p, "adornmentSprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
            });
            SpriteRenderer adornment = Get<SpriteRenderer>(portrait, "adornmentRenderer");

            // Annabel and Rosalyn both have seven letters. The adornment after Rosalyn must
            // therefore be the same sprite as after Annabel, even with an eleven-letter name
            // applied between them.
            portrait.ApplyCardInfo(Friend("Annabel"));
            Sprite first = adornment.sprite;
            portrait.ApplyCardInfo(Friend("Bartholomew"));
            portrait.ApplyCardInfo(Friend("Rosalyn"));

            Assert.Same(first, adornment.sprite);
        }

        private static CardInfo Friend(string name)
        {
            // Starts from the base friend card and renames it through a name replacement mod.
            CardInfo card = CardLoader.GetCardByName("!FRIENDCARD_BASE");
            card.Mods.Add(new CardModificationInfo { nameReplacement = name });
            return card;
        }
    }
}
