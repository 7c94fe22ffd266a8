// Stand-in for the reactive cells library (ZergRush): streams, subscriptions and the
// operators on them. Global namespace, as the callers use it without a using directive.
using System;
using System.Collections.Generic;

namespace PluginsRoot.ZergRush { internal static class NamespaceMarker { } }

public enum Priority
{
    Normal
}

public interface IStream<T>
{
    IDisposable Listen(Action<T> action, Priority priority = Priority.Normal);
}

// One listener list; Send calls a copy so that listeners may unsubscribe while it runs.
class Listeners<T>
{
    class Connection : IDisposable
    {
        public Listeners<T> owner;
        public Action<T> action;
        public bool alive = true;

        public void Dispose()
        {
            if (!alive) return;
            alive = false;
            owner.list.Remove(this);
        }
    }

    List<Connection> list = new List<Connection>();

    public IDisposable Add(Action<T> action)
    {
        var connection = new Connection { owner = this, action = action };
        list.Add(connection);
        return connection;
    }

    public void Send(T value)
    {
        foreach (var connection in list.ToArray())
        {
            if (connection.alive) connection.action(value);
        }
    }
}

public class Stream<T> : IStream<T>
{
    Listeners<T> listeners = new Listeners<T>();

    public void Send(T value)
    {
        listeners.Send(value);
    }

    public IDisposable Listen(Action<T> action, Priority priority = Priority.Normal)
    {
        return listeners.Add(action);
    }
}

// A stream of two values, also seen as a stream of pairs (Item1, Item2).
public class Stream<T1, T2> : IStream<(T1, T2)>
{
    Listeners<(T1, T2)> listeners = new Listeners<(T1, T2)>();

    public void Send(T1 first, T2 second)
    {
        listeners.Send((first, second));
    }

    public IDisposable Listen(Action<T1, T2> action, Priority priority = Priority.Normal)
    {
        return listeners.Add(v => action(v.Item1, v.Item2));
    }

    public IDisposable Listen(Action<(T1, T2)> action, Priority priority = Priority.Normal)
    {
        return listeners.Add(action);
    }
}

public class EmptyStream
{
    Listeners<object> listeners = new Listeners<object>();

    public void Send()
    {
        listeners.Send(null);
    }

    public IDisposable Listen(Action action, Priority priority = Priority.Normal)
    {
        return listeners.Add(_ => action());
    }

    public IDisposable Listen(Action<object> action, Priority priority = Priority.Normal)
    {
        return listeners.Add(action);
    }
}

public class ConnectionCollector : IDisposable
{
    List<IDisposable> connections = new List<IDisposable>();

    public void Add(IDisposable connection)
    {
        connections.Add(connection);
    }

    public void Dispose()
    {
        var all = connections.ToArray();
        connections.Clear();
        foreach (var connection in all) connection.Dispose();
    }
}

class AnonymousStream<T> : IStream<T>
{
    Func<Action<T>, Priority, IDisposable> listen;

    public AnonymousStream(Func<Action<T>, Priority, IDisposable> listen)
    {
        this.listen = listen;
    }

    public IDisposable Listen(Action<T> action, Priority priority = Priority.Normal)
    {
        return listen(action, priority);
    }
}

public static class StreamOperators
{
    public static void AddTo(this IDisposable connection, ConnectionCollector collector)
    {
        collector.Add(connection);
    }

    public static IStream<R> Select<T, R>(this IStream<T> stream, Func<T, R> map)
    {
        return new AnonymousStream<R>((action, priority) => stream.Listen(v => action(map(v)), priority));
    }

    public static IStream<T> Where<T>(this IStream<T> stream, Func<T, bool> filter)
    {
        return new AnonymousStream<T>((action, priority) => stream.Listen(v => { if (filter(v)) action(v); }, priority));
    }
}
