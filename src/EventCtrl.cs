using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named events between scene objects. A raise calls the listeners that were registered when it
/// began, so a listener may remove itself while its event is being raised.
/// </summary>
public class EventCtrl : MonoBehaviour
{
    public delegate void Listener(object sender, object data);

    public static EventCtrl Instance { get; private set; }

    private Dictionary<string, Listener> listeners = new Dictionary<string, Listener>();

    void Awake() {
        Instance = this;
    }

    public void AddListener(string eventName, Listener listener) {
        Listener cur;
        listeners.TryGetValue(eventName, out cur);
        listeners[eventName] = cur + listener;
    }

    public void RemoveListener(string eventName, Listener listener) {
        Listener cur;
        if (listeners.TryGetValue(eventName, out cur)) {
            listeners[eventName] = cur - listener;
        }
    }

    public void TriggerEvent(string eventName, object sender, object data) {
        Listener cur;
        if (listeners.TryGetValue(eventName, out cur) && cur != null) {
            cur(sender, data);
        }
    }
}
