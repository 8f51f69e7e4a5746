/// <summary>
/// Holds a value and notifies subscribers on each assignment with the previous and the new value;
/// the event accessors only add to and remove from the public _OnValueChanged delegate.
/// </summary>
public class ObservableProperty<T>
{
    public delegate void ObservablePropertyEventHandler<TEventArgs>(TEventArgs property);

    public ObservablePropertyEventHandler<ObservablePropertyChangedEventArgs<T>> _OnValueChanged = null;

    private T m_Value;

    public event ObservablePropertyEventHandler<ObservablePropertyChangedEventArgs<T>> OnValueChanged
    {
        add
        {
            _OnValueChanged += value;
        }
        remove
        {
            _OnValueChanged -= value;
        }
    }

    public T Value
    {
        get { return m_Value; }
        set
        {
            T previousValue = m_Value;
            m_Value = value;

            // There is no equality check, so assigning the same value again still notifies, with
            // Previous equal to Value.
            if (_OnValueChanged != null)
            {
                _OnValueChanged(new ObservablePropertyChangedEventArgs<T>(previousValue, value));
            }
        }
    }

    public static implicit operator T(ObservableProperty<T> property)
    {
        return property.Value;
    }
}
