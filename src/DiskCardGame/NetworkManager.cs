/*
 * Connects the game to a Parse server so players can exchange player-built cards. Login starts the
 * client and signs in with a hashed device ID, creating the account on first use. The other calls
 * check or use ParseUser.CurrentUser, so they expect Login to have succeeded first. A card is
 * uploaded as a TeleCard object with status Sent. ReceiveTeleCard later hands it to another user,
 * and the status calls read and write its integer status through TeleCardStatus. Results come back
 * only through the success and failure callbacks, and caught exceptions become the failure
 * callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;
using Parse;

namespace DiskCardGame
{
    public class NetworkManager
    {
        private const string USER_PASSWORD = "YOUR_USER_PASSWORD";
        /// <summary>
        /// Class name of the server objects that every TeleCard query and save uses.
        /// </summary>
        private const string TELECARD_OBJ_ID = "TeleCard";

        public async static void Login(Action SuccessCallback, Action FailureCallback)
        {
            try
            {
                ParseTargetPlatform.CurrentPlatform = new ParseUnityPlatform();
                // Any failure while configuring the client reports failure at once, without trying
                // to log in.
                ParseClient.Initialize(new ParseClient.Configuration
                {
                    ApplicationID = "YOUR_PARSE_APPLICATION_ID",
                    Key = "YOUR_PARSE_CLIENT_KEY",
                    ServerURI = "https://parseapi.back4app.com/"
                });
            }
            catch(Exception e)
            {
                Debug.Log(e);
                FailureCallback?.Invoke();
                return;
            }

            try
            {
                // Login and signup both use the derived username and the fixed password, so a
                // device that keeps the same unique identifier gets the same account.
                var user = await ParseUser.LogInAsync(GetUserId(), USER_PASSWORD);
            }
            catch (Exception loginException)
            {
                // Any login error, not only a missing account, leads to a signup attempt. Only a
                // failed signup reports failure; a successful signup falls through to the success
                // callback.
                try
                {
                    Debug.Log(loginException);
                    var user = new ParseUser()
                    {
                        Username = GetUserId(),
                        Password = USER_PASSWORD
                    };
                    await user.SignUpAsync();
                }
                catch (Exception signupException)
                {
                    Debug.Log(signupException);
                    FailureCallback?.Invoke();
                    return;
                }
            }

            SuccessCallback?.Invoke();
        }
        
        public async static void UploadTeleCard(BuildACardInfo card, Action<string> SuccessCallback, Action FailureCallback)
        {
            try
            {
                // With no signed-in user, nothing is sent and failure is reported.
                if (ParseUser.CurrentUser != null)
                {
                    var obj = BuildACardToParseObj(card);
                    await obj.SaveAsync();
                    // Success passes back the server-assigned object ID, which the status calls
                    // take to find this card again.
                    SuccessCallback?.Invoke(obj.ObjectId);
                }
                else
                {
                    FailureCallback?.Invoke();
                }
            }
            catch(Exception e)
            {
                FailureCallback?.Invoke();
            }
        }

        /// <summary>
        /// Stored on the server as its integer value, so member order matters: ReceiveTeleCard
        /// treats any status below PlayerReceived as unclaimed.
        /// </summary>
        public enum TeleCardStatus
        {
            Sent,
            PlayerReceived,
            Played,
            Died,
            PlayerSucceeded,
            PlayerFailed,
            NUM_STATUSES
        }

        public async static void GetTeleCardStatus(string objectId, Action<TeleCardStatus> SuccessCallback, Action FailureCallback)
        {
            try
            {
                if (ParseUser.CurrentUser != null)
                {
                    var objQuery = ParseObject.GetQuery(TELECARD_OBJ_ID);
                    var obj = await objQuery.GetAsync(objectId);
                    // Reads the integer status field and passes it on only when it matches a
                    // declared enum value.
                    var status = obj.Get<int>("status");

                    if (Enum.IsDefined(typeof(TeleCardStatus), status))
                        SuccessCallback?.Invoke((TeleCardStatus)status);
                }
                else
                {
                    FailureCallback?.Invoke();
                }
            }
            catch(Exception e)
            {
                FailureCallback?.Invoke();
            }
        }

        public async static void SetTeleCardStatus(string objectId, TeleCardStatus status, Action SuccessCallback, Action FailureCallback)
        {
            try
            {
                if (ParseUser.CurrentUser != null)
                {
                    var objQuery = ParseObject.GetQuery(TELECARD_OBJ_ID);
                    var obj = await objQuery.GetAsync(objectId);
                    // Loads the object by ID, replaces its status with the enum's integer value
                    // and saves it back.
                    obj["status"] = (int)status;
                    await obj.SaveAsync();
                    SuccessCallback?.Invoke();
                }
                else
                {
                    FailureCallback?.Invoke();
                }
            }
            catch(Exception e)
            {
                FailureCallback?.Invoke();
            }
        }

        /// <summary>
        /// Gives this user a card in two steps. First it looks among cards whose receiver is this
        /// user for one still at PlayerReceived, and returns the first such card as it stands. Only
        /// when none is found does it claim a new one. It counts unclaimed cards from other
        /// creators, picks one at a random offset, writes this user as receiver with status
        /// PlayerReceived, saves, and returns it. With no unclaimed cards, failure is reported.
        /// </summary>
        public async static void ReceiveTeleCard(Action<string, BuildACardInfo> SuccessCallback, Action FailureCallback)
        {
            try
            {
                // Evaluate my TeleCards
                bool foundTeleCard = false;
                var teleCardQuery = ParseObject.GetQuery(TELECARD_OBJ_ID).WhereEqualTo("receiver", ParseUser.CurrentUser.Username);
                IEnumerable<ParseObject> teleCards = await teleCardQuery.FindAsync();

                var teleCardsEnumerator = teleCards.GetEnumerator();
                ParseObject teleCardObj = null;
                string teleCardId = "";

                // The loop stops at the first PlayerReceived card. Status is parsed from its
                // string form, so a non-numeric value is skipped.
                while (teleCardsEnumerator.MoveNext() && !foundTeleCard)
                {
                    var obj = teleCardsEnumerator.Current;
                    if (int.TryParse(obj["status"].ToString(), out int status))
                    {
                        if (status == (int)TeleCardStatus.PlayerReceived)
                        {
                            foundTeleCard = true;
                            teleCardObj = obj;
                            teleCardId = obj.ObjectId;
                        }
                    }
                }

                if (foundTeleCard)
                {
                    var teleCardInfo = ParseObjToBuildACard(teleCardObj);
                    SuccessCallback?.Invoke(teleCardId, teleCardInfo);
                    return;
                }

                // Try request a new TeleCard
                teleCardQuery = ParseObject.GetQuery(TELECARD_OBJ_ID)
                            .WhereLessThan("status", (int)TeleCardStatus.PlayerReceived)
                            .WhereNotEqualTo("creator", ParseUser.CurrentUser.Username);
                // Counting first lets Skip and Limit fetch a single random card; a count of 5
                // gives an offset from 0 to 4.
                int count = await teleCardQuery.CountAsync();

                if (count > 0)
                {
                    int index = UnityEngine.Random.Range(0, count);
                    teleCards = await teleCardQuery.Skip(index).Limit(1).FindAsync();
                    
                    teleCardsEnumerator = teleCards.GetEnumerator();
                    teleCardsEnumerator.MoveNext();
                    teleCardObj = teleCardsEnumerator.Current;

                    // Set obj values
                    teleCardObj["receiver"] = ParseUser.CurrentUser.Username;
                    teleCardObj["status"] = (int)TeleCardStatus.PlayerReceived;

                    // The claim is saved before the success callback, so the card no longer
                    // matches the unclaimed query for other users.
                    await teleCardObj.SaveAsync();

                    var teleCardInfo = ParseObjToBuildACard(teleCardObj);
                    SuccessCallback?.Invoke(teleCardObj.ObjectId, teleCardInfo);
                }
                else
                {
                    FailureCallback.Invoke();
                    return;
                }
            }
            catch(Exception e)
            {
                FailureCallback?.Invoke();
            }
        }

        // The user needs an ID that's unique to their device, but they shouldn't know what it is
        private static string GetUserId()
        {
            // Takes the SHA-256 of the UTF-8 device identifier and writes it as 64 uppercase hex
            // characters, so the raw identifier never becomes the username.
            byte[] hash;
            using (HashAlgorithm algo = SHA256.Create())
                hash = algo.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

            StringBuilder sb = new StringBuilder();
            foreach (var b in hash)
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }

        
        /// <summary>
        /// Rebuilds a card from a server object, clamping each stored number: energy to 0-6, attack
        /// to 0-9, health to 1-9, portraits to 0-4 and name indices to 0-10. Missing keys keep the
        /// values set by Initialize.
        /// </summary>
        private static BuildACardInfo ParseObjToBuildACard(ParseObject obj)
        {
            var c = new BuildACardInfo();
            c.Initialize();

            // Energy
            if (obj.ContainsKey("energy"))
                c.mod.energyCostAdjustment = Mathf.Clamp(obj.Get<int>("energy"), 0, 6);

            // Attack
            if (obj.ContainsKey("attack"))
                c.mod.attackAdjustment = Mathf.Clamp(obj.Get<int>("attack"), 0, 9);

            // Health
            if (obj.ContainsKey("health"))
                c.mod.healthAdjustment = Mathf.Clamp(obj.Get<int>("health"), 1, 9);

            // Abilities
            for (int i = 0; i < 4; i++)
            {
                string key = "ability" + (i + 1);
                if (obj.ContainsKey(key))
                {
                    int value = obj.Get<int>(key);
                    // An ability value of 0 or less means no ability. A value v selects entry v-1
                    // of the valid ability list, so 1 picks entry 0, and values past the end of
                    // the list are clamped to its last entry.
                    if (value > 0)
                    {
                        int validValue = Mathf.Clamp(value, 1, BuildACardInfo.GetValidAbilities().Count) - 1;
                        c.mod.abilities.Add(BuildACardInfo.GetValidAbilities()[validValue]);
                    }
                }
            }

            // Portraits
            for (int j = 0; j < 3; j++)
            {
                string key = "portrait" + (j + 1);
                if (obj.ContainsKey(key))
                    c.mod.buildACardPortraitInfo.spriteIndices[j] = Mathf.Clamp(obj.Get<int>(key), 0, 4);
            }

            // Names
            for (int k = 0; k < 3; k++)
            {
                string key = "name" + (k + 1);
                if (obj.ContainsKey(key))
                    c.nameIndices[k] = Mathf.Clamp(obj.Get<int>(key), 0, 10);
            }

            return c;
        }

        /// <summary>
        /// Builds a new, unsaved TeleCard with this user as creator, an empty receiver and status
        /// Sent. It then writes the card's stats, four abilities, three portrait indices and three
        /// name indices under the keys ParseObjToBuildACard reads.
        /// </summary>
        private static ParseObject BuildACardToParseObj(BuildACardInfo card)
        {
            var obj = new ParseObject(TELECARD_OBJ_ID);
            obj["creator"] = ParseUser.CurrentUser.Username;
            obj["receiver"] = "";

            obj["status"] = (int)TeleCardStatus.Sent;

            // Mod
            obj["energy"] = card.mod.energyCostAdjustment;
            obj["attack"] = card.mod.attackAdjustment;
            obj["health"] = card.mod.healthAdjustment;
            obj["ability1"] = card.GetAbilityAtIndex(0) + 1;        // +1 to convert from abilities enum to ability int
            obj["ability2"] = card.GetAbilityAtIndex(1) + 1;        // +1 to convert from abilities enum to ability int
            obj["ability3"] = card.GetAbilityAtIndex(2) + 1;        // +1 to convert from abilities enum to ability int
            obj["ability4"] = card.GetAbilityAtIndex(3) + 1;        // +1 to convert from abilities enum to ability int
            obj["portrait1"] = card.mod.buildACardPortraitInfo.spriteIndices[0];
            obj["portrait2"] = card.mod.buildACardPortraitInfo.spriteIndices[1];
            obj["portrait3"] = card.mod.buildACardPortraitInfo.spriteIndices[2];

            obj["name1"] = card.nameIndices[0];
            obj["name2"] = card.nameIndices[1];
            obj["name3"] = card.nameIndices[2];

            return obj;
        }
    }
}
