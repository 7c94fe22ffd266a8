// Stand-in for the reactive cells library (ZergRush): cells that tell their listeners when
// their value changes, and a list with add/update streams.
using System;
using System.Collections;
using System.Collections.Generic;

public interface ICell<T>
{
    T value { get; }
    IDisposable ListenUpdates(Action<T> action, Priority priority = Priority.Normal);
}

public class Cell<T> : ICell<T>
{
    T _value;
    Stream<T> updates = new Stream<T>();

    public Cell() {}

    public Cell(T value)
    {
        _value = value;
    }

    public T value
    {
        get { return _value; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value)) return;
            var old = _value;
            _value = value;
            updates.Send(value);
            Changed(old, value);
        }
    }

    protected virtual void Changed(T oldValue, T newValue) {}

    public IDisposable ListenUpdates(Action<T> action, Priority priority = Priority.Normal)
    {
        return updates.Listen(action, priority);
    }
}

public class BoolCell : Cell<bool>
{
}

public class FloatCell : Cell<float>
{
    // Sends the amount of each change (new value minus old).
    public Stream<float> diff = new Stream<float>();

    public FloatCell() {}

    public FloatCell(float value) : base(value) {}

    protected override void Changed(float oldValue, float newValue)
    {
        diff.Send(newValue - oldValue);
    }
}

class MappedCell<T, R> : ICell<R>
{
    ICell<T> source;
    Func<T, R> map;

    public MappedCell(ICell<T> source, Func<T, R> map)
    {
        this.source = source;
        this.map = map;
    }

    public R value
    {
        get { return map(source.value); }
    }

    public IDisposable ListenUpdates(Action<R> action, Priority priority = Priority.Normal)
    {
        R last = value;
        return source.ListenUpdates(v =>
        {
            var mapped = map(v);
            if (EqualityComparer<R>.Default.Equals(mapped, last)) return;
            last = mapped;
            action(mapped);
        }, priority);
    }
}

public static class CellOperators
{
    public static IDisposable Bind<T>(this ICell<T> cell, Action<T> action, Priority priority = Priority.Normal)
    {
        action(cell.value);
        return cell.ListenUpdates(action, priority);
    }

    public static ICell<R> Select<T, R>(this ICell<T> cell, Func<T, R> map)
    {
        return new MappedCell<T, R>(cell, map);
    }
}

public class CellList<T> : IEnumerable<T>
{
    List<T> items = new List<T>();

    public Stream<T> addStream = new Stream<T>();
    // Sends the added or removed item on every change of the list.
    public Stream<T> updateStream = new Stream<T>();

    public int Count
    {
        get { return items.Count; }
    }

    public T this[int index]
    {
        get { return items[index]; }
    }

    public void Add(T item)
    {
        items.Add(item);
        addStream.Send(item);
        updateStream.Send(item);
    }

    public bool Remove(T item)
    {
        if (!items.Remove(item)) return false;
        updateStream.Send(item);
        return true;
    }

    public IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return items.GetEnumerator();
    }
}
