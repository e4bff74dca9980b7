/*
 * Builds one week's reward from parsed server data and keeps it read-only after construction. When
 * the type string does not parse, the reward falls back to a fixed coin prize and logs the bad
 * entry.
 */
using MiniJSON;
using System;
using UnityEngine;

namespace WeeklyHunt
{
    public class Reward
    {
        /// <summary>
        /// The identifier is copied in both branches, so a fallback reward still resolves by its
        /// server key. For example, the type string "Foo" produces 2500 Coins, empty TypeParams and
        /// a target of 35 tokens.
        /// </summary>
        public Reward(RewardServerData lServerData)
        {
            this.Identifier = lServerData.Identifier;
            if (EnumExtensions.TryParse(lServerData.Type, out eRewardType lRewardType))
            {
                this.Type = lRewardType;
                this.TypeParams = lServerData.TypeParams;
                this.Amount = lServerData.Amount;
                this.TargetTokens = lServerData.TargetTokens;
            }
            else
            {
                this.Type = eRewardType.Coins;
                this.TypeParams = string.Empty;
                this.Amount = 2500;
                this.TargetTokens = 35;
                Debug.LogError(string.Format("[WeeklyHunt] Unknown Weekly Hunt Reward Type in data for Identifier:{0} RewardType:{1}. Defaulting to:{2} x {3} {4} Target Tokens:{5}",
                    lServerData.Identifier, lServerData.Type, this.Type, this.Amount, this.TypeParams, this.TargetTokens));
            }
        }

        public string Identifier { get; private set; }
        /// <summary>
        /// This is the token count a hunt week must reach. Completion carry-over and the completion
        /// toast both use it as the total.
        /// </summary>
        public int TargetTokens { get; private set; }
        public eRewardType Type { get; private set; }
        public string TypeParams { get; private set; }
        public int Amount { get; private set; }



    }
}
