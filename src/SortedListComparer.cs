/*
 * Non-generic comparer that casts both arguments to IComparable and returns x.CompareTo(y); an
 * argument that is not IComparable throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace FIX.Common
{
    public class SortedListComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            System.IComparable X = (System.IComparable)x;
            System.IComparable Y = (System.IComparable)y;
            return X.CompareTo(Y);
        }
    }

}
