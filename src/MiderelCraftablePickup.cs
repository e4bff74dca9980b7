using BrivaRo.Crafting;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Crafting/Miderel Craftable Powerup")]
public class MiderelCraftablePickup : MiderelCraftableReward
{
    [FormerlySerializedAs("m_PickupManagerName")]
    public string PickupManagerName = null;
    public string PlayerPrefsKey; // For storing inventory for never-used powerup

    //---------------------------------------------------------------------------
    public override void OnInventoryAdded(int lQuantity)
    {
        MoonBug.Log(string.Format("[CraftedPowerupController] Adding crafted item to inventory {0} Quantity: {1}", name, lQuantity), Application.isEditor);
        int lStoredCount = 0;
        // Reads the stored count before adding, to decide whether the tutorial award is needed.
        SingletonMonoBehaviour<User>.Instance.GetSetting(PlayerPrefsKey, out lStoredCount);

        // ignore trying to give it if we already have one AND we are in tutorial (as its tutorial prize)
        if (!SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete && lStoredCount >= 1)
        {
            MoonBug.Log("Skipping awarding of " + Identifier + " as we're in the tutorial and they already have one and that is enough to get through tutorial", Application.isEditor);
        }
        else
        {
            // just increment this value on the cloud
            SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud(PlayerPrefsKey, lQuantity);
        }

        // The granted item is taken back out of the crafting inventory, whether or not it was
        // awarded above.
        MiderelCraftingManager.Instance.RemoveCraftableInventory(this, lQuantity);

        SingletonMonoBehaviour<UI>.Instance.UpdateValues();
    }
}
