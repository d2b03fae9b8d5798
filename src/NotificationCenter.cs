using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Posts a named notification to every observer registered for it by calling the observer's
/// method of that name, private ones too. The default center lives on its own object that
/// survives scene loads, so observers on persistent objects stay registered.
/// </summary>
public class NotificationCenter : MonoBehaviour
{
    static NotificationCenter defaultCenter;

    public static NotificationCenter DefaultCenter
    {
        get
        {
            if (!defaultCenter)
            {
                GameObject notificationObject = new GameObject("Default Notification Center");
                defaultCenter = notificationObject.AddComponent<NotificationCenter>();
                DontDestroyOnLoad(notificationObject);
            }
            return defaultCenter;
        }
    }

    Dictionary<string, List<Component>> notifications = new Dictionary<string, List<Component>>();

    /// <summary>
    /// Adding the same observer twice for one name still calls it once per post.
    /// </summary>
    public void AddObserver(Component observer, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        List<Component> observers;
        if (!notifications.TryGetValue(name, out observers))
        {
            observers = new List<Component>();
            notifications[name] = observers;
        }
        if (!observers.Contains(observer))
        {
            observers.Add(observer);
        }
    }

    public void RemoveObserver(Component observer, string name)
    {
        List<Component> observers;
        if (notifications.TryGetValue(name, out observers))
        {
            observers.Remove(observer);
            if (observers.Count == 0)
            {
                notifications.Remove(name);
            }
        }
    }

    /// <summary>
    /// Delivers to a copy of the list, so an observer removed while handling it does not upset
    /// the others. Destroyed observers are dropped; inactive ones are skipped, as the engine's
    /// messages skip inactive objects.
    /// </summary>
    public void PostNotification(Component sender, string name)
    {
        List<Component> observers;
        if (!notifications.TryGetValue(name, out observers))
        {
            return;
        }
        observers.RemoveAll(o => o == null);
        foreach (Component observer in observers.ToArray())
        {
            if (observer == null || !observer.gameObject.activeInHierarchy)
            {
                continue;
            }
            MethodInfo method = FindMethod(observer.GetType(), name);
            if (method != null)
            {
                method.Invoke(observer, null);
            }
        }
    }

    static MethodInfo FindMethod(System.Type type, string name)
    {
        for (System.Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }
}
