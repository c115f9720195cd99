using System;
using System.Collections.Generic;

/// <summary>
/// Passes each published event to the handlers subscribed to its type, in the order they subscribed.
/// </summary>
public static class EventBus
{
    private static class Subscriptions<T>
    {
        public static List<Subscription<T>> list = new List<Subscription<T>>();
    }

    public static Subscription<T> Subscribe<T>(Action<T> handler)
    {
        Subscription<T> subscription = new Subscription<T>(handler);
        Subscriptions<T>.list.Add(subscription);
        return subscription;
    }

    //Calls the handlers subscribed when the publish began, so a handler may subscribe or unsubscribe
    public static void Publish<T>(T e)
    {
        foreach (Subscription<T> subscription in Subscriptions<T>.list.ToArray())
        {
            subscription.handler(e);
        }
    }

    public static void Unsubscribe<T>(Subscription<T> subscription)
    {
        Subscriptions<T>.list.Remove(subscription);
    }
}

public class Subscription<T>
{
    public Action<T> handler;
    public Subscription(Action<T> handler) { this.handler = handler; }
}
