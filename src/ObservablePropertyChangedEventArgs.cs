/*
 * Carries the value before and after one assignment to an ObservableProperty; both are fixed at
 * construction.
 */
using System;

public class ObservablePropertyChangedEventArgs<T> : EventArgs
{
    public ObservablePropertyChangedEventArgs(T previous, T value)
    {
        Previous = previous;
        Value = value;
    }

    public T Previous { get; private set; }
    public T Value { get; private set; }
}
