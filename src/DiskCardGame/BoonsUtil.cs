/*
 * Loads BoonData assets through the base loader and finds one by type. It builds card infos that
 * carry only a boon's art and type, for display.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
    public class BoonsUtil : ScriptableObjectLoader<BoonData>
    {
        public static BoonData GetData(BoonData.Type boonType)
        {
            // Returns the first loaded asset of that type, or null if none matches.
            return AllData.Find(x => x.type == boonType);
        }

        public static CardInfo CreateCardForBoon(BoonData.Type boonType)
        {
            return BoonsUtil.CreateCardForBoon(BoonsUtil.GetData(boonType));
        }

        public static CardInfo CreateCardForBoon(BoonData boon)
        {
            // The new info gets only the boon's art as a temporary decal and its boon type.
            CardInfo cardInfo = new CardInfo();
            cardInfo.TempDecals.Add(boon.cardArt);
            cardInfo.boon = boon.type;
            return cardInfo;
        }
    }
}
