/*
 * Wraps one value of a primitive-like struct type, such as int or float, behind a read-write Value
 * property.
 */
using System;

public class Statistic<T> where T : struct, IComparable, IFormattable, IConvertible, IComparable<T>, IEquatable<T>
{
    private T val;

    public Statistic(T val)
    {
        this.val = val;
        Value = val;
    }

    public T Value
    {
        get { return val; }
        set { val = value; }
    }
}
