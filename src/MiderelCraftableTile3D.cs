using BrivaRo.Crafting;
using UnityEngine;

public class MiderelCraftableTile3D : CraftableTileBase
{
    [SerializeField]
    private Transform m_Anchor;
    public Transform Anchor { get { return m_Anchor; } }

    public override void Init(Craftable lCraftable, int lCount, bool lHidden = false)
    {
        // The model is rebuilt only when the craftable changes, so repeated calls with the same
        // one keep the existing model while base initialisation still refreshes the count and visibility.
        bool lCraftableChanged = Craftable == null || Craftable.Type != lCraftable;
        base.Init(lCraftable, lCount, lHidden);
        if (lCraftableChanged)
        {
            var lMiderelCraftable = lCraftable as MiderelCraftable;

            var lModelInstance = Object.Instantiate(MiderelCraftingManager.Instance.LoadIngredientModel(lCraftable));
            // Old children are removed before attaching so only one model sits under the anchor.
            Generic.DestroyChildren(Anchor);
            Generic.ObjectAttach(lModelInstance.transform, Anchor);

            lModelInstance.transform.localScale = Vector3.one * 0.75f;
        }
    }

    public override void ClearDisplay()
    {
        base.ClearDisplay();

        Generic.DestroyChildren(Anchor);
    }

    private void OnMouseDown()
    {
        TileClicked();
    }
}
