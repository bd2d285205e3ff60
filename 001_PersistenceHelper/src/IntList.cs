/*
 * Growable list of ints backed by an array that starts with 16 slots and doubles whenever it is
 * full.
 */
using System;


internal class IntList
{
	private int[] m_pArr;
    private int m_iCount;

    public int Count { get { return m_iCount; } }
    public int this[int index] { get { return m_pArr[index]; } }
    public IntList() 
    {
        m_pArr = new int[0x10];
    }

	public int Add(int value)
    {
        // Is array big enough?
        if (m_iCount == m_pArr.Length)
        {
            // Make array 2x bigger
            int[] pArr = new int[m_iCount * 2];
            Array.Copy(m_pArr, 0, pArr, 0, m_iCount);
            m_pArr = pArr;
        }

        // Add element and return index
        m_pArr[m_iCount] = value;         
        // Returns the new element's index, which equals the count before the add.
        return m_iCount++;
    }

    /// <summary>
    /// Returns a copy trimmed to Count.
    /// </summary>
    public int[] ToArray() 
    {
	    int[] pArr = new int[m_iCount];
        Array.Copy(m_pArr, 0, pArr, 0, m_iCount);
        return pArr;
    }
}
