/*
 * Turns a stolen-crate history response into the display data for one bank slot: level, name,
 * trophies, title, player id, region and a list of defender attributes. The constructor reads all
 * of these from the response's ThiefInfo. The slot status decides whether the defender fields or
 * the thief fields are shown. GetDefenders converts each matchmaking defender into a
 * RemoteTownRaidCharAttribs.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Pepe.Client.Services.Transport.Battle.StolenCrateHistory;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    public class BankStolenCrateEntryResult
    {
        public BankStolenCrateEntryResult(BankSlotStatus bankSlotStatus, string playerId, string bankId, TGetBankStolenCrateHistoryResponse obj)
        {
            // On a null response or a null ThiefInfo the error is logged and construction stops
            // early, so every property keeps its default: null strings, a null Defenders list and
            // zero numbers.
            if (obj == null)
            {
                Debug.LogErrorFormat("[BankThiefInfoResult] response == null. | PlayerId = {0} | BankId = {1}", playerId, bankId);
                return;
            }

            if (obj.ThiefInfo == null)
            {
                Debug.LogErrorFormat("[BankThiefInfoResult] response.ThiefInfo == null. | PlayerId = {0} | BankId = {1}", playerId, bankId);
                return;
            }
            
            // A Contested slot shows the defender's level, name, trophies and title, and any other
            // status shows the thief's. PlayerId and Region come from the thief fields in both
            // cases.
            Level = bankSlotStatus == BankSlotStatus.Contested ? obj.ThiefInfo.DefenderLevel : obj.ThiefInfo.Level;
            Name = bankSlotStatus == BankSlotStatus.Contested ? obj.ThiefInfo.DefenderName : obj.ThiefInfo.Name;
            Trophies = bankSlotStatus == BankSlotStatus.Contested ? obj.ThiefInfo.DefenderTrophies : obj.ThiefInfo.Trophies;
            TitleId = bankSlotStatus == BankSlotStatus.Contested ? obj.ThiefInfo.DefenderTitle : obj.ThiefInfo.ThiefTitle;
            PlayerId = obj.ThiefInfo.ThiefId;
            Region = obj.ThiefInfo.BankRegion;
            Defenders = GetDefenders(obj.ThiefInfo.ThiefDefenders, playerId, bankId);
        }

        public List<RemoteTownRaidCharAttribs> Defenders { get; private set; }
        public int Level { get; private set; }
        public string Name { get; private set; }
        public string PlayerId { get; private set; }
        public int Trophies { get; private set; }
        public string Region { get; private set; }
        public string TitleId { get; private set; }

        private List<RemoteTownRaidCharAttribs> GetDefenders(List<TMatchmakingDefender> thiefDefenders, string playerId, string bankId)
        {
            if (thiefDefenders == null)
            {
                Debug.LogErrorFormat("[BankStolenCrateEntryResult.GetDefendenders()] thiefDefenders is null! | PlayerId = {0} | BankId = {1}", playerId, bankId);
                // A null defender list is logged and replaced by an empty list, so callers can
                // iterate Defenders without a null check.
                return new List<RemoteTownRaidCharAttribs>();
            }
            
            var defenders =  new List<RemoteTownRaidCharAttribs>(thiefDefenders.Count);
            for (var i = 0; i < thiefDefenders.Count; i++)
            {
                defenders.Add(new RemoteTownRaidCharAttribs(thiefDefenders[i]));
            }

            return defenders;
        }
    }
}
