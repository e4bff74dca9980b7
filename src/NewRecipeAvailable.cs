/*
 * Message-queue screen announcing a recipe the player can now craft. A recipe qualifies only if it
 * is not yet seen, not crafted and not disabled, has no hidden ingredients, and has enough of
 * every ingredient in inventory. Seen recipe identifiers are JSON in a cloud-synced user setting,
 * loaded at Start and again after each cloud download. The message manager polls
 * ReadyToDisplayMessage or passes a recipe through MessageSetup. ShowMenu displays the chosen
 * recipe, and HideMenu marks it seen and clears it so later searches skip it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MessageScreens;
using BrivaRo.Crafting;

public class NewRecipeAvailable : UIScreen, MessageScreens.IMessage
{
    private const string kPlayerPrefsKey = "NewRecipeAvailable";

    [SerializeField]
    private UILabel m_RewardDescription;

    [SerializeField]
    private Transform m_RecipePlaceholder;

    [SerializeField]
    private MiderelRecipeTile m_RecipeTilePrefab;

    [Serializable]
    private class PlayerData
    {
        public List<string> SeenRecipes = new List<string>();
    }

    private MiderelCraftingRecipe m_Recipe;

    /// <summary>
    /// Real-time stamp of the last search; starting at zero, it lets the first search run once more
    /// than a second has passed since startup.
    /// </summary>
    private float m_LastTimeFindRecipe;

    private PlayerData m_PlayerData;

    public static void CreateMessage()
    {
        SingletonMonoBehaviour<MessageScreens.MessageManager>.Instance.CreateMessage(kPlayerPrefsKey);
    }

    protected override string m_ScreenName
    {
        get
        {
            return name;
        }
    }

    public override void Start()
    {
        base.Start();
        // Registered as string-typed, matching the JSON text SavePlayerData stores under this key.
        User.Instance.AddCloudKeyValidation(new FFCloudUser.CloudPref{ m_Key = kPlayerPrefsKey, m_DataType = typeof(string)});

        LoadPlayerData();
        User.Instance.OnCloudDataDownloaded += OnCloudDataDownloaded;
    }

    private void OnCloudDataDownloaded()
    {
        // The downloaded seen list may already contain the pending recipe, so it is dropped and
        // the next poll searches again.
        m_Recipe = null;
        LoadPlayerData();
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        if (m_Recipe == null)
        {
            // Reaching here means neither MessageSetup nor a poll supplied a recipe, hence the
            // warning even on success.
            m_Recipe = FindNewRecipe();
            if (m_Recipe != null)
            {
                MoonBug.LogWarning("[NewRecipeAvailable] Expected recipe to have been set before this point. Using a fallback recipe.", true);
            }
            else
            {
                MoonBug.LogError("[NewRecipeAvailable] Expected to have found a new recipe to display, but it was null! Picking first recipe available as a fallback", true);
                // This fallback throws if the manager has no recipes or if the first one is not a
                // MiderelCraftingRecipe.
                m_Recipe = (MiderelCraftingRecipe)MiderelCraftingManager.Instance.Recipes[0];
            }
        }
        m_RewardDescription.text = m_Recipe.GetDescriptionLocalised();

        // The tile is created before the placeholder is cleared; being unparented, it is not among
        // the destroyed children.
        var tile = GameObject.Instantiate(m_RecipeTilePrefab.gameObject).GetComponent<MiderelRecipeTile>();
        tile.Init(m_Recipe);

        Generic.DestroyChildren(m_RecipePlaceholder);
        Generic.ObjectAttach(tile.transform, m_RecipePlaceholder);
    }

    public MiderelCraftingRecipe FindNewRecipe()
    {
        // Scans in manager order and returns the first match, so earlier recipes take priority.
        for (int i = 0; i < MiderelCraftingManager.Instance.Recipes.Count; i++)
        {
            var recipe = MiderelCraftingManager.Instance.Recipes[i] as MiderelCraftingRecipe;

            if (recipe == null)
            {
                MoonBug.LogError("Expected all recipes to derived from MiderelCraftingRecipe, but not: " + MiderelCraftingManager.Instance.Recipes[i].name, Application.isEditor);
                continue;
            }

            if (m_PlayerData.SeenRecipes.Contains(recipe.Identifier))
            {
                continue;
            }

            if (MiderelCraftingManager.Instance.HasCraftedRecipe(recipe))
            {
                continue;
            }

            if (recipe.IsDisabled())
            {
                continue;
            }

            bool newRecipeAvailableForPlayer = true;

            // A single hidden ingredient rules the recipe out before inventory is checked.
            for (int j = 0; j < recipe.Ingredients.Length; j++)
            {
                CraftableInstance ingredient = recipe.Ingredients[j];

                if (ingredient.Hidden)
                {
                    newRecipeAvailableForPlayer = false;
                    break;
                }
            }

            if (newRecipeAvailableForPlayer)
            {
                //player doesnt have enough ingredients to craft it
                var ingredients = recipe.TotalIngredientRequirements();
                var iter = ingredients.GetEnumerator();
                while (iter.MoveNext())
                {
                    // Example: a requirement of 3 of an ingredient against 2 in inventory rejects
                    // the recipe.
                    if (MiderelCraftingManager.Instance.GetCraftableInventoryCount(iter.Current.Key) <
                        iter.Current.Value)
                    {
                        newRecipeAvailableForPlayer = false;
                        break;
                    }
                }
            }

            if (newRecipeAvailableForPlayer)
            {
                return recipe;
            }
        }

        return null;
    }

    private void LoadPlayerData()
    {
        string playerDataJson;
        User.Instance.GetSetting(kPlayerPrefsKey, out playerDataJson);
        // Null or empty text, whatever GetSetting returned, yields a fresh, empty seen list.
        if (string.IsNullOrEmpty(playerDataJson))
        {
            m_PlayerData = new PlayerData();
        }
        else
        {
            m_PlayerData = JsonUtility.FromJson<PlayerData>(playerDataJson);
        }
    }

    private void SavePlayerData()
    {
        User.Instance.SetSettingCloud(kPlayerPrefsKey, JsonUtility.ToJson(m_PlayerData));
    }

    private void MarkRecipeAsSeen(CraftingRecipe lRecipe)
    {
        // Saves only when the list actually grows, so repeat calls do not rewrite the cloud
        // setting.
        if (lRecipe != null && !m_PlayerData.SeenRecipes.Contains(lRecipe.Identifier))
        {
            m_PlayerData.SeenRecipes.Add(lRecipe.Identifier);
            SavePlayerData();
        }
    }

    public override void HideMenu()
    {
        if (m_Recipe != null)
        {
            MarkRecipeAsSeen(m_Recipe);
            m_Recipe = null;
        }

        base.HideMenu();
    }

    // Called from prefab
    public void OnOkayPressed()
    {
        HideMenu();
        // Hides first, then opens the crafting page on its crafting tab.
        UISingletonScreen<CraftingPage>.Instance.ShowMenu(CraftingPage.Page.Crafting);
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {
        if (pMsg.messageData != null)
        {
            // A payload that is not a MiderelCraftingRecipe leaves m_Recipe null.
            m_Recipe = pMsg.messageData as MiderelCraftingRecipe;
        }
    }

    public void OnTestMessage(out object pMessageData)
    {
        // Supplies the first manager recipe as a test payload, which MessageSetup then casts.
        pMessageData = MiderelCraftingManager.Instance.Recipes[0];
    }

    public bool ReadyToDisplayMessage()
    {
        // Example: a search at 10.4 s blocks another until after 11.4 s real time; a call at 11.0
        // s only reports the current state.
        if (m_Recipe == null && Time.realtimeSinceStartup - m_LastTimeFindRecipe > 1f)
        {
            m_Recipe = FindNewRecipe();
            m_LastTimeFindRecipe = Time.realtimeSinceStartup;
        }

        return m_Recipe != null;
    }

    public void OnMessageManagerWillShow()
    {
    }

    bool IMessage.IsScreenActive
    {
        get { return IsScreenActive; }
    }
}
