/// <summary>
/// Screen that shows one store item, named by m_ItemName.
/// </summary>
public class ItemScreen : UIScreen
{
	protected string m_ItemName;
}
