/*
 * Item screen that copies an inspector-set default name into m_ItemName before the base ShowMenu
 * displays it.
 */
using UnityEngine;

class ItemScreenDefault : ItemScreen
{
    [HeaderAttribute("-= Default =-")]
    [SerializeField] string m_DefaultItemName;

    protected override string m_ScreenName { get { return name; } }


    public override void ShowMenu()
    {
        m_ItemName = m_DefaultItemName;
        base.ShowMenu();
    }

}
