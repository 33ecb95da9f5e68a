/*
 * Keeps, for the whole run, a list of components for each message name. A post sends that name by
 * SendMessage to each listed component's object and passes a Notification that carries the sender
 * and the name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 消息中心：按消息名把通知发给登记过的组件（SendMessage 调用同名方法）
/// </summary>
public class NotificationCenter
{
    public class Notification
    {
        public Component sender;
        public string name;

        public Notification(Component sender, string name)
        {
            this.sender = sender;
            this.name = name;
        }
    }

    public static NotificationCenter DefaultCenter = new NotificationCenter();
    private Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        if (!observers.ContainsKey(name))
            observers[name] = new List<Component>();
        // Nothing stops duplicates: a component added twice, or two components of one object, make
        // that object receive each post twice.
        observers[name].Add(observer);
    }

    public void PostNotification(Component sender, string name)
    {
        if (!observers.ContainsKey(name))
            return;
        //随场景销毁的观察者不再调用
        observers[name].RemoveAll(o => !o);
        Notification note = new Notification(sender, name);
        foreach (Component o in observers[name].ToArray())
            o.SendMessage(name, note);
    }
}
