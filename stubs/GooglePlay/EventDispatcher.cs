// Stand-in for the Android Native plugin (Google Play): its event dispatcher (CEvent, DataEventHandlerFunction, EventDispatcher) and Singletone<T>, the base of its managers.
using System.Collections.Generic;
using UnityEngine;

public delegate void DataEventHandlerFunction(CEvent e);

public class CEvent
{
	public string name;
	public object data;
	public EventDispatcher dispatcher;

	public CEvent(string name, object data, EventDispatcher dispatcher)
	{
		this.name = name;
		this.data = data;
		this.dispatcher = dispatcher;
	}
}

public class EventDispatcher : MonoBehaviour
{
	readonly Dictionary<string, List<DataEventHandlerFunction>> listeners = new Dictionary<string, List<DataEventHandlerFunction>>();

	public void addEventListener(string eventName, DataEventHandlerFunction handler)
	{
		List<DataEventHandlerFunction> list;
		if (!listeners.TryGetValue(eventName, out list))
			listeners[eventName] = list = new List<DataEventHandlerFunction>();
		if (!list.Contains(handler))
			list.Add(handler);
	}

	public void removeEventListener(string eventName, DataEventHandlerFunction handler)
	{
		List<DataEventHandlerFunction> list;
		if (listeners.TryGetValue(eventName, out list))
			list.Remove(handler);
	}

	public void dispatch(string eventName)
	{
		dispatch(eventName, null);
	}

	// Listeners may add or remove listeners while they are called.
	public void dispatch(string eventName, object data)
	{
		List<DataEventHandlerFunction> list;
		if (!listeners.TryGetValue(eventName, out list))
			return;
		CEvent e = new CEvent(eventName, data, this);
		foreach (DataEventHandlerFunction handler in list.ToArray())
			handler(e);
	}
}

// The one instance of T, made the first time it is asked for, on its own object that survives scene loads.
public abstract class Singletone<T> : EventDispatcher where T : EventDispatcher
{
	protected static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}
