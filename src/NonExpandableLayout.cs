/*
 * Fills a store entry panel with an item's text, icon and purchase controls. Each Setup method
 * first calls SetItem, which picks the titled or untitled group depending on whether a name is
 * given and writes the description and icon into both groups. It then switches which button block
 * is shown: a store-front purchase button, a boost button, a reward button or two labelled
 * buttons. Purchase and sound wiring go to the shop singleton, and sprite assignment goes to the
 * UI singleton. The Setters can also be called on their own to update one part later.
 */
using UnityEngine;
using EvneDor.Store.Core;

public class NonExpandableLayout : MonoBehaviour 
{
    /// <summary>
    /// Shown when SetName gets a non-empty name; m_UntitledGroup is always set to the opposite
    /// state.
    /// </summary>
    [SerializeField]
    [Header("-= With Title =-")]
    private GameObject m_TitledGroup;
    
    [SerializeField]
    private UISprite m_TitledStoreIcon;

    [SerializeField]
    private UILabel m_TitleLabel;

    [SerializeField]
    private UILabel m_TitledDescriptionLabel;

    [SerializeField]
    private UILabel m_TitledBonusLabel;
    
    [SerializeField]
    [Header("-= No Title =-")]
    private GameObject m_UntitledGroup;
    
    [SerializeField]
    private UISprite m_StoreIcon;

    [SerializeField]
    private UILabel m_DescriptionLabel;

    [SerializeField]
    [Header("-= Buttons =-")]
    private GameObject m_TwoButtons;

    [SerializeField]
    private GameObject m_SingleButton;

    [SerializeField]
    private GameObject m_SingleIAP;

    [SerializeField]
    private GameObject m_SingleEarn;



    /// <summary>
    /// Tinted only by SetupSingleButton when a colour is passed.
    /// </summary>
    [SerializeField]
    private UISprite m_SingleColour;



    [SerializeField]
    private PriceRewardLabel m_PriceRewardLabel;

    [SerializeField]
    private UILabel m_TopButtonLabel;

    [SerializeField]
    private UILabel m_BottomButtonLabel;

    [SerializeField]
    [Header("-= Other =-")]
    private UILabel m_IconCountLabel;

    [SerializeField]
    private GameObject m_DiceTextureObject;

    #region Setup Layouts

    public void SetupIAP(string lName, 
                         string lDesc,
                         string lBonus, 
                         string lSpriteName, 
                         StoreItem lItem,
                         string lStoreFront)
    {
        SetItem(lName, lDesc, lSpriteName);
        SetBonus(lBonus);
        
        // Null-checked because it may be unassigned, while m_SingleButton and m_SingleIAP are used
        // unchecked and so must be assigned.
        if(m_TwoButtons)
        {
            m_TwoButtons.SetActive(false);
        }

        m_SingleButton.SetActive(true);
        m_SingleIAP.SetActive(true);

        if(m_SingleEarn)
        {
            m_SingleEarn.SetActive(false);
        }

        // The button and IAP block are activated first because GetComponentInChildren() with no
        // arguments skips inactive objects, so an inactive button would not be found.
        ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonFull(m_SingleButton.GetComponentInChildren<UIButton>(), lItem, lStoreFront, m_PriceRewardLabel);

    }

    public void SetupBoostIAP(string lName,
                              string lDesc,
                              string lSpriteName,
                              StoreItem lItem)
    {
        SetItem(lName, lDesc, lSpriteName);

        // Hides both the IAP and earn sub-blocks, so only the rest of the single button remains;
        // no purchase wiring is done here, only sounds when lItem is non-null.
        m_SingleButton.SetActive(true);

        if(m_TwoButtons)
        {
            m_TwoButtons.SetActive(false);
        }

        if(m_SingleIAP)
        {
            m_SingleIAP.SetActive(false);
        }

        if(m_SingleEarn)
        {
            m_SingleEarn.SetActive(false);
        }

        if(lItem != null)
        {
            ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonSounds(m_SingleButton.GetComponentInChildren<UIButton>(), lItem);
        }
    }
    
    public void SetupSingleButton(string lName,
                                  string lDesc,
                                  string lSpriteName,
                                  StoreItem lItem,
                                  string lButtonSprite,
                                  int lButtonValue,
                                  Color? lButtonColour = null)
    {
        SetItem(lName, lDesc, lSpriteName);

        // Without a colour the sprite keeps whatever tint an earlier setup gave it.
        if(lButtonColour.HasValue)
        {
            m_SingleColour.color = lButtonColour.HasValue ? lButtonColour.Value : Color.white;
        }
        
        m_TwoButtons.SetActive(false);
        m_SingleButton.SetActive(true);
        m_SingleIAP.SetActive(false);
        m_SingleEarn.SetActive(true);

        // For example, 250 with "Icon_Graphic_MysteryBox_green" gives text "250" and type
        // MysteryBox; any other sprite name, compared case-sensitively, gives TreasureChest.
        // lButtonSprite must not be null, because Equals is called on it.
        m_PriceRewardLabel.Set(lButtonValue.ToString(), lButtonSprite.Equals("Icon_Graphic_MysteryBox_green") ? PriceRewardLabel.PriceRewardType.MysteryBox : PriceRewardLabel.PriceRewardType.TreasureChest, lButtonSprite);
        
        if(lItem != null)
        {
            ShopBaseSingleton<ShopMain>.Instance.SetupBuyButtonSounds(m_SingleButton.GetComponentInChildren<UIButton>(), lItem);
        }
    }

    public void SetupDoubleButton(string lName,
                                  string lDesc,
                                  string lSpriteName,
                                  string lTopButtonString,
                                  string lBottomButtonString)
    {
        SetItem(lName, lDesc, lSpriteName);

        // Only sets the two labels; no purchase or sound wiring is added, so the caller must
        // handle the buttons' actions.
        m_TwoButtons.SetActive(true);
        m_SingleButton.SetActive(false);
        
        m_TopButtonLabel.text = lTopButtonString;
        m_BottomButtonLabel.text = lBottomButtonString;
    }
    #endregion

    #region Setters

    /// <summary>
    /// Writes the same description and sprite into both groups whatever is visible, so a later
    /// SetName switch shows correct content without rewriting it.
    /// </summary>
    public void SetItem(string lName, string lDesc, string lSpriteName)
    {
        SetName(lName);
        SetDescription(lDesc);

        if(m_TitledStoreIcon != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_TitledStoreIcon, lSpriteName);
        }

        if(m_StoreIcon != null)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_StoreIcon, lSpriteName);
        }
    }

    public void SetName(string lName)
    {
        // A null or "" name shows the untitled group, yet the title label is still assigned that
        // value.
        if(string.IsNullOrEmpty(lName))
        {
            m_TitledGroup.SetActive(false);
            m_UntitledGroup.SetActive(true);
        }
        else
        {
            m_TitledGroup.SetActive(true);
            m_UntitledGroup.SetActive(false);
        }

        if(m_TitleLabel != null)
        {
            m_TitleLabel.text = lName;
        }
    }

    public void SetDescription(string lDescription)
    {
        if(m_TitledDescriptionLabel != null)
        {
            m_TitledDescriptionLabel.text = lDescription;
        }

        if(m_DescriptionLabel != null)
        {
            m_DescriptionLabel.text = lDescription;
        }
    }

    /// <summary>
    /// SetBonus("") hides the bonus label and "+20%" shows it; only SetupIAP calls this, so other
    /// setups leave the earlier bonus state in place.
    /// </summary>
    public void SetBonus(string lText)
    {
        if(m_TitledBonusLabel != null)
        {
            if(!string.IsNullOrEmpty(lText))
            {
                if(m_TitledBonusLabel != null)
                {
                    m_TitledBonusLabel.text = lText;
                }
                
                m_TitledBonusLabel.gameObject.SetActive(true);
            }
            else
            {
                m_TitledBonusLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// None of the Setup methods call this, so the caller sets the count separately.
    /// </summary>
    public void SetIconCount(string lCountString)
    {
        m_IconCountLabel.text = lCountString;
    }

    public void SetBuyButtonVisible(bool lVisible)
    {
        // This compares against activeInHierarchy, so when a parent is inactive a hide request is
        // skipped and the button's own active flag stays unchanged.
        if(lVisible != m_SingleButton.gameObject.activeInHierarchy)
        {
            m_SingleButton.gameObject.SetActive(lVisible);
        }
    }
    #endregion
}
