/*
 * Manages craftable powerups whose counts are stored as user settings under each powerup's
 * PlayerPrefsKey. At Start each key is registered for cloud validation as an int. Consuming a
 * powerup lowers its stored count, and activating one passes its PickupManagerName to
 * PickupManager.
 */
using BrivaRo;
using UnityEngine;

public class CraftedPickupController : SingletonMonoBehaviour<CraftedPickupController>
{
	[SerializeField]
	private MiderelCraftablePickup[] m_Powerups;

	private void Start()
	{
		for (int i = 0; i < this.m_Powerups.Length; i++)
		{
			// Declares each key's value as an int, which matches the int read back in
			// GetPickupQuantity.
			SingletonMonoBehaviour<User>.Instance.AddCloudKeyValidation(new FFCloudUser.CloudPref
			{
				m_Key = this.m_Powerups[i].PlayerPrefsKey, 
				m_DataType = typeof(int)
			});
		}
		MoonBug.AddFunction(-1, "Add 10 Start Pickups", new MoonBug.CustomFunctionCallback(this.AddCheatStartPickups));
	}

	[ContextMenu("Add Cheat powerups")]
	private void AddCheatStartPickups()
	{
	}

	public int GetPickupQuantity(MiderelCraftablePickup lPickup)
	{
		int quantity;
		SingletonMonoBehaviour<User>.Instance.GetSetting(lPickup.PlayerPrefsKey, out quantity);
		return quantity;
	}

	public void ConsumePickup(MiderelCraftablePickup lPickup)
	{
		// Decrements by one only when the stored count is positive. A zero or negative count is
		// logged as an error and left unchanged.
		int pickupQuantity = this.GetPickupQuantity(lPickup);
		if (pickupQuantity > 0)
		{
			SingletonMonoBehaviour<User>.Instance.DecrementSettingCloud(lPickup.PlayerPrefsKey, 1);
		}
		else
		{
			MoonBug.LogError("CraftedPowerupController told to consume a pickup that we dont have enough of: " + lPickup, Application.isEditor);
		}
	}

	public void ActivatePickup(MiderelCraftablePickup lPickup)
	{
		// Passes null as the first argument and true as the third, with the powerup's manager
		// name.
		SingletonMonoBehaviour<PickupManager>.Instance.OnPickup(null, lPickup.PickupManagerName, true);
	}
}
