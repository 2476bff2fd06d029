/*
 * Random comparer: Compare ignores both arguments and returns -1, 0 or 1, so Array.Sort scrambles
 * the order.
 */
using System;
using System.Collections;


public class Mix : IComparer
{
    public Mix(): base()
    {
    }

    public int  Compare(System.Object x, System.Object y)
    {
        return(UnityEngine.Random.Range(-1, 2));
    }
}
