/*
 * Static extension helpers that read a store item's reward packages and name to answer display and
 * filter questions. Tag rewards are matched by their decrypted tag text against a character name,
 * a performance level or the "Hidden" marker. Reference rewards are followed into the items they
 * point at, so character lookups span nested bundles. Name helpers all cast the item to
 * ClientStoreItem and build sprite, thumbnail and string ids from its name, with icon keys
 * remapped through a fixed table.
 */
using System;
using System.Collections.Generic;
using EvneDor;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;

public static class StoreItemExtensions
{

    private static Dictionary<string, int> rd;

    /// <summary>
    /// Maps an icon key built by GetSpriteName to the sprite actually used; keys not listed here
    /// are used unchanged, and two keys may share one target.
    /// </summary>
    private static Dictionary<string, string> m_IconMapping = new Dictionary<string, string>()
    {
        {
            "Icon_DoubleCoins",
            "Icon_Graphic_DoubleCoins"
        },
        {
            "Icon_StarterPack",
            "Icon_Graphic_StarterPack"
        },
        {
            "Icon_CelebrityPack",
            "Icon_Graphic_CelebrityPack"
        },
        {
            "Icon_StarPack",
            "Icon_Graphic_StarterPack"
        },
        {
            "Icon_SuperstarPack",
            "Icon_Graphic_SuperstarPack"
        },
        {
            "Icon_SuperstarSkaterPack",
            "Icon_Graphic_SuperstarSkaterPack"
        },
        {
            "Icon_BoostScore",
            "Icon_Graphic_BoostScore"
        },
        {
            "Icon_BoostStart",
            "Icon_Graphic_BoostStart"
        },
        {
            "Icon_MysteryBox",
            "Icon_Graphic_MysteryBox"
        },
        {
            "Icon_Rocket",
            "Icon_Graphic_Rocket"
        },
        {
            "Icon_Magnet",
            "Icon_Graphic_Magnet"
        },
        {
            "Icon_ScoreMultiplier",
            "Icon_Graphic_ScoreMultiplier"
        },
        {
            "Icon_CoinMultiplier",
            "Icon_Graphic_CoinMultiplier"
        },
        {
            "Icon_CoinBag",
            "Icon_Graphic_CoinBag"
        },
        {
            "Icon_DoubleJump",
            "Icon_Graphic_DoubleJump"
        },
        {
            "Icon_Trollcopter",
            "Icon_Graphic_Trollcopter"
        },
        {
            "Icon_Invincibility",
            "Icon_Graphic_Invincibility"
        },
        {
            "Icon_MysteryBox0",
            "Icon_MysteryChest_Tier0"
        },
        {
            "Icon_MysteryBox1",
            "Icon_MysteryChest_Tier1"
        },
        {
            "Icon_MysteryBox2",
            "Icon_MysteryChest_Tier2"
        },
        {
            "Icon_MysteryBox3",
            "Icon_MysteryChest_Tier3"
        }
    };

    /// <summary>
    /// An item with no rewards, or a null or empty character, passes for every character; otherwise
    /// some tag reward must carry exactly that character name.
    /// </summary>
    public static bool CheckCharacter(this StoreItem pStoreItem, string pCharacter)
    {
        if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0 || string.IsNullOrEmpty(pCharacter))
        {
            return true;
        }
        for (int i = 0; i < pStoreItem.Rewards.Length; i++)
        {
            if (pStoreItem.Rewards[i] is ObjectTagRewardPackage && ((ObjectTagRewardPackage)pStoreItem.Rewards[i]).decryptedTag == pCharacter)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects into a fresh list so the caller gets a de-duplicated array of avatars from this
    /// item and any items it references.
    /// </summary>
    public static eAvatar[] GetCharacters(this StoreItem pStoreItem)
    {
        List<eAvatar> list = new List<eAvatar>();
        pStoreItem.GetCharacters(ref list);
        return list.ToArray();
    }

    /// <summary>
    /// Appends to the caller's list instead of returning a new one so recursive calls through
    /// referenced items share one result and one duplicate check.
    /// </summary>
    public static void GetCharacters(this StoreItem pStoreItem, ref List<eAvatar> avatars)
    {
        for (int i = 0; i < pStoreItem.Rewards.Length; i++)
        {
            ObjectTagRewardPackage objectTagRewardPackage = pStoreItem.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagRewardPackage != null)
            {
                // IndexOf yields -1 for a tag not in CharacterNames; TryConvertToAvatar decides
                // whether that index gives an avatar, and only new avatars are added.
                int num = Array.IndexOf<string>(SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames, objectTagRewardPackage.decryptedTag);
                eAvatar item;
                if (SingletonMonoBehaviour<CharacterManager>.Instance.TryConvertToAvatar(num, out item) && !avatars.Contains(item))
                {
                    avatars.Add(item);
                }
            }
            ItemReferenceReward itemReferenceReward = pStoreItem.Rewards[i] as ItemReferenceReward;
            if (itemReferenceReward != null)
            {
                // A reference that finds no item is skipped; a found item is walked with the same
                // list, so its characters merge into this one's.
                StoreItem storeItem = StoreManager.Instance.FindItemFromReference(itemReferenceReward);
                if (storeItem != null)
                {
                    storeItem.GetCharacters(ref avatars);
                }
            }
        }
    }

    /// <summary>
    /// Returns a uniformly picked character, or null when the item yields none.
    /// </summary>
    public static eAvatar? GetRandomCharacter(this StoreItem pStoreItem)
    {
        List<eAvatar> list = new List<eAvatar>();
        pStoreItem.GetCharacters(ref list);
        Random_Shuffle.Shuffle<eAvatar>(list);
        // The loop returns on its first pass, so after the shuffle it only ever reads element 0
        // and guards the empty case.
        for (int i = 0; i < list.Count; i++)
        {
            return new eAvatar?(list[i]);
        }
        return null;
    }

    /// <summary>
    /// The first tag reward whose text is "Low", "Medium" or "High" settles the result; items
    /// without rewards or without such a tag are allowed on every device.
    /// </summary>
    public static bool CheckPerformance(this StoreItem pStoreItem)
    {
        if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < pStoreItem.Rewards.Length; i++)
        {
            if (pStoreItem.Rewards[i] is ObjectTagRewardPackage)
            {
                switch (((ObjectTagRewardPackage)pStoreItem.Rewards[i]).decryptedTag)
                {
                    case "Low":
                        // Compares enum order: a "Low" item passes when the detected level is MID
                        // or anything ordered above it.
                        if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel >= PerformanceDetector.PerformanceLevel.MID)
                        {
                            return true;
                        }
                        return false;
                    case "Medium":
                        // A "Medium" item passes at LOW or at HIGH and above, so it fails only at
                        // levels ordered between LOW and HIGH, such as MID.
                        if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.LOW || SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel >= PerformanceDetector.PerformanceLevel.HIGH)
                        {
                            return true;
                        }
                        return false;
                    case "High":
                        // A "High" item passes only when the level equals HIGH exactly, not at any
                        // level ordered above it.
                        if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
                        {
                            return true;
                        }
                        // Any other tag text falls out of the switch and the loop moves on to the
                        // next reward.
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True once any tag reward names an entry of CharacterNames; reference rewards are not
    /// followed, unlike GetCharacters.
    /// </summary>
    public static bool HasKnownCharacters(this StoreItem pStoreItem)
    {
        for (int i = 0; i < pStoreItem.Rewards.Length; i++)
        {
            ObjectTagRewardPackage objectTagRewardPackage = pStoreItem.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagRewardPackage != null)
            {
                int num = Array.IndexOf<string>(SingletonMonoBehaviour<CharacterManager>.Instance.CharacterNames, objectTagRewardPackage.decryptedTag);
                if (num != -1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the full name, so "Magnet_2" gives "Icon_Magnet_2"; an item that is not a
    /// ClientStoreItem throws InvalidCastException here and in the other name helpers.
    /// </summary>
    public static string GetGenericItemSpriteName(this StoreItem pStoreItem)
    {
        return "Icon_" + ((ClientStoreItem)pStoreItem).Name;
    }

    public static string GetThumbnailPath(this StoreItem pStoreItem)
    {
        // Keeps the full name, suffix included: "Magnet_2" gives "Thumbnails/Magnet_2".
        return string.Format("Thumbnails/{0}", ((ClientStoreItem)pStoreItem).Name);
    }

    public static string GetStoreNameId(this StoreItem pStoreItem)
    {
        // Strips the suffix first, so "Magnet_2" gives "Store_Magnet".
        return string.Format("Store_{0}", GetResourceName(((ClientStoreItem)pStoreItem).Name));
    }

    public static string GetResourceName(this StoreItem pStoreItem)
    {
        return GetResourceName(((ClientStoreItem)pStoreItem).Name);
    }

    /// <summary>
    /// Keeps the text before the first underscore: "Magnet_2" and "Magnet_2_b" both give "Magnet",
    /// "_x" gives an empty string, and a name without underscores is returned whole.
    /// </summary>
    public static string GetResourceName(string pStoreItemName)
    {
        if (pStoreItemName.IndexOf('_') != -1)
        {
            string[] array = pStoreItemName.Split('_');
            return array[0];
        }
        return pStoreItemName;
    }

    public static string[] GetMetaTags(this StoreItem pStoreItem)
    {
        // Splits on commas and trims each part, so "a, b ,c" gives "a", "b", "c"; an empty MetaTag
        // gives one empty entry.
        string[] array = pStoreItem.MetaTag.Split(',');
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = array[i].Trim();
        }
        return array;
    }

    public static string GetSpriteName(this StoreItem lStoreItem)
    {
        // For example "Rocket_3" becomes "Icon_Rocket", which the table turns into
        // "Icon_Graphic_Rocket"; unmapped keys are returned as built.
        string text = string.Format("Icon_{0}", GetResourceName(((ClientStoreItem)lStoreItem).Name));
        if (m_IconMapping.ContainsKey(text))
        {
            text = m_IconMapping[text];
        }
        return text;
    }

    public static bool IsHidden(this StoreItem lStoreItem)
    {
        // A null reward array means no "Hidden" marker, so the item shows.
        if (lStoreItem.Rewards == null)
        {
            return false;
        }
        for (int i = 0; i < lStoreItem.Rewards.Length; i++)
        {
            ObjectTagRewardPackage objectTagRewardPackage = lStoreItem.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagRewardPackage != null && objectTagRewardPackage.decryptedTag == "Hidden")
            {
                return true;
            }
        }
        return false;
    }

    public static void SetHidden(this StoreItem lStoreItem, bool lHidden)
    {
        if (lHidden)
        {
            // Adds at most one marker: an item already hidden is left as it is.
            if (!lStoreItem.IsHidden())
            {
                // Rewards is passed by ref, so the item gets a new array one longer with the old
                // entries copied and a null last slot, which the next lines fill with the marker.
                Array.Resize<StoreRewardPackage>(ref lStoreItem.Rewards, lStoreItem.Rewards.Length + 1);
                StoreRewardPackage[] rewards = lStoreItem.Rewards;
                int lastIndex = lStoreItem.Rewards.Length - 1;
                ObjectTagRewardPackage objectTagRewardPackage = new ObjectTagRewardPackage();
                objectTagRewardPackage.decryptedTag = "Hidden";
                rewards[lastIndex] = objectTagRewardPackage;
            }
            return;
        }
        // Unhiding rebuilds the rewards without every "Hidden" tag, so duplicate markers are all
        // dropped.
        var list = new List<StoreRewardPackage>(lStoreItem.Rewards.Length);
        for (int i = 0; i < lStoreItem.Rewards.Length; i++)
        {
            ObjectTagRewardPackage objectTagRewardPackage2 = lStoreItem.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagRewardPackage2 == null || objectTagRewardPackage2.decryptedTag != "Hidden")
            {
                list.Add(lStoreItem.Rewards[i]);
            }
        }
        // The array is replaced only when a marker was removed, so a visible item keeps its
        // original reward array.
        if (list.Count != lStoreItem.Rewards.Length)
        {
            lStoreItem.Rewards = list.ToArray();
        }
    }
}
