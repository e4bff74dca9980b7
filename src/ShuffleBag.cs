using System.Collections.Generic;

/// <summary>
/// Hands out its items in a random order without repeats; once every item has been drawn the bag is
/// refilled and shuffled again.
/// </summary>
public class ShuffleBag<T>
{
    private readonly List<T> m_Items;
    private int m_Cursor;

    public ShuffleBag(T[] pItems)
    {
        m_Items = new List<T>(pItems);
        m_Cursor = m_Items.Count;
    }

    public T Next()
    {
        if (m_Cursor >= m_Items.Count)
        {
            Random_Shuffle.Shuffle<T>(m_Items);
            m_Cursor = 0;
        }

        return m_Items[m_Cursor++];
    }
}
