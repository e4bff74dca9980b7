/*
 * Shows one crafting ingredient in a 2D UI tile, either as a texture from the crafting manager or
 * as a named sprite, and grays the texture once the craftable's quantity reaches zero. Init picks
 * the visual and UpdateCount re-tints it. Clicks go through OnMouseDown to the base TileClicked.
 * DisableDragging strips the components that let the tile be dragged or pressed, and Bounce
 * replays the tile's tween and sound.
 */
using BrivaRo.Crafting;
using UnityEngine;

public class MiderelCraftableTile : CraftableTileBase
{
    [SerializeField]
    private UISprite m_ResourceSprite;

    [SerializeField]
    private UITexture m_ResourceTexture;

    [SerializeField]
    private Shader m_DefaultShader;

    [SerializeField]
    private Shader m_GrayShader;

    [SerializeField]
    private bool m_AllowDragAndDrop;

    [Header("-= Animation =-")]
    [SerializeField]
    private AudioPoolClip m_BounceAudio;

    [SerializeField]
    private TweenScale m_BounceTween;

    public override void Init(Craftable lCraftable, int lCount, bool lHidden = false)
    {
        base.Init(lCraftable, lCount, lHidden);
        var lMiderelCraftable = lCraftable as MiderelCraftable;

        // An empty or null alternate sprite name means the loaded texture is shown; otherwise the
        // sprite is shown. Each branch enables one object and hides the other.
        if (string.IsNullOrEmpty(lMiderelCraftable.AlternateSprite))
        {
            m_ResourceSprite.gameObject.SetActive(false);
            m_ResourceTexture.gameObject.SetActive(true);

            m_ResourceTexture.mainTexture = MiderelCraftingManager.Instance.LoadIngredientTexture(lCraftable);
        }
        else
        {
            m_ResourceTexture.gameObject.SetActive(false);
            m_ResourceSprite.gameObject.SetActive(true);

            UI.Instance.SetSprite(m_ResourceSprite, lMiderelCraftable.AlternateSprite);
        }
    }

    public void DisableDragging()
    {
        // Unity's overloaded bool test on Component treats missing or already-destroyed components
        // as false, so each removal is skipped when nothing is there.
        var lDragAndDropTile = GetComponent<DragAndDropCraftableTile>() as Component;
        if (lDragAndDropTile)
        {
            GameObject.Destroy(lDragAndDropTile);
        }

        var lBoxCollider = GetComponent<BoxCollider2D>() as Component;
        if (lBoxCollider)
        {
            GameObject.Destroy(lBoxCollider);
        }
        var lDragScrollView = GetComponent<UIDragScrollView>() as Component;
        if (lDragScrollView)
        {
            GameObject.Destroy(lDragScrollView);
        }
        
        var lButton = GetComponent<UIButton>() as Component;
        if (lButton)
        {
            GameObject.Destroy(lButton);
        }
    }

    public override void UpdateCount(int lCount)
    {
        base.UpdateCount(lCount);

        // This reads Craftable.Quantity rather than lCount, so a quantity of 0 or -1 grays the
        // texture. Only the texture gets the shader; the sprite is unchanged.
        m_ResourceTexture.shader = (Craftable.Quantity <= 0) ? m_GrayShader : m_DefaultShader;
    }

    private void OnMouseDown()
    {
        // Unity only sends this while a collider is present, so after DisableDragging removes the
        // BoxCollider2D, clicks stop unless another collider remains.
        TileClicked();
    }

    public void Bounce(bool lPositive)
    {
        if (m_BounceTween != null)
        {
            // Resetting first makes a bounce during a running tween restart from its start scale.
            m_BounceTween.ResetToBeginning();
            m_BounceTween.PlayForward();
        }

        if (m_BounceAudio != null && m_BounceAudio.m_Clip != null)
        {
            m_BounceAudio.PlayClip();
        }
    }
}
