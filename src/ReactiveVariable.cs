/// <summary>
/// Holds a value and raises Changed with the previous and new values whenever an assignment stores
/// a value unequal to the old one.
/// </summary>
public class ReactiveVariable<T> {
    T _value;

    public event System.Action<T, T> Changed;

    public ReactiveVariable() : this(default(T)) { }

    public ReactiveVariable(T value) {
        _value = value;
    }

    public T Value {
        get => _value;
        set {
            T prev = _value;
            _value = value;
            // Static Equals tolerates nulls, so assigning an equal value raises no event.
            if (!Equals(_value, prev)) {
                Changed?.Invoke(prev, _value);
            }
        }
    }
}
