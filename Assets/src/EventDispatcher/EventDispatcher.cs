/*
 * Static publish/subscribe hub. Listeners are stored as (event type, callback) pairs in one shared
 * list. A dispatch hands the event to every listener, and each one invokes its callback only when
 * the type strings match. Removals requested while a dispatch started through the string overload
 * is running are queued and applied when the outermost such dispatch finishes. Dispatch iterates
 * over a snapshot, so listeners added during a dispatch are not called for that event.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDispatcher : MonoBehaviour
{

    public EventDispatcher()
    {
    }

    private static List<EventListener> eventListeners = new List<EventListener>();

    /**
     * Used to temporary store removed listeners while dispatching (because then a removing
     * would throw an exception)
     */
    private static List<EventListener> eventListenersToRemove = new List<EventListener>();

    /// <summary>
    /// firstClear records whether ClearListeners has run before. dispatchingActive is set only by
    /// the string overload of DispatchEvent, and removals are deferred while it is true.
    /// </summary>
    private static bool firstClear = false;
    private static bool dispatchingActive = false;

    public static void ClearListeners()
    {
        // Sometimes the first ClearListeners() is called too late. So on the second call the listeners are created and on the forth call they get deleted.
        // We just prevent the clearing of the first call        
        if (!firstClear && eventListeners.Count > 0)
        {
            Debugger.LogMedium("Ignoring first ClearListeners() call, because " + eventListeners.Count + " listeners were already created");
        }
        else
        {
            Debugger.LogMedium("Deleting " + eventListeners.Count + " event-listeners");
            eventListeners.Clear();
        }

        firstClear = true;
    }

    public static void DispatchEvent(string eventName)
    {
        // Records whether this call is nested inside another dispatch. Only the outermost call
        // resets the queue at the start and flushes it at the end.
        bool outerDispatchActive = dispatchingActive;
        dispatchingActive = true;
        if (!outerDispatchActive) eventListenersToRemove.Clear();

        DispatchEvent(new CoreEvent(eventName));

        // An outer dispatch deletes the stored ones when it is finished
        if (outerDispatchActive) return;
        dispatchingActive = false;

        // Now delete stored one
        foreach (EventListener eventListener in eventListenersToRemove)
        {
            RemoveEventListener(eventListener.eventType, eventListener.callFunction);
        }

        eventListenersToRemove.Clear();
    }

    public static void DispatchEvent(CoreEvent coreEvent)
    {
        Debugger.LogMedium("Dispatching " + coreEvent + ": " + coreEvent.eventType);

        // ToArray iterates over a copy, so callbacks that add or remove listeners do not
        // invalidate the enumeration.
        foreach (EventListener eventListener in eventListeners.ToArray())
        {
            eventListener.Dispatch(coreEvent);
        }
    }

    public static void AddEventListener(string eventType, System.Action<CoreEvent> callFunction)
    {
        Debugger.LogHigh("EventListener added for event type: " + eventType);

        // Duplicates are not checked. Registering the same pair twice makes the callback run twice
        // per event, and each removal takes out only one copy.
        eventListeners.Add(new EventListener(eventType, callFunction));
    }

    public static void RemoveEventListener(string eventType, System.Action<CoreEvent> callFunction)
    {
        if (dispatchingActive)
        {
            eventListenersToRemove.Add(new EventListener(eventType, callFunction));
            Debugger.LogHigh("Stored EventListener-data to remove, because Dispatching is not yet finished. Event type: " + eventType);
        }
        else
        {
            foreach (EventListener eventListener in eventListeners)
            {
                // Delegate == compares target and method, so an equivalent delegate matches.
                // Returning right after Remove stops the foreach before it can continue over the
                // modified list.
                if (eventListener.eventType == eventType && eventListener.callFunction == callFunction)
                {
                    eventListeners.Remove(eventListener);
                    Debugger.LogHigh("EventListener removed for event type: " + eventType);

                    return;
                }
            }

            Debugger.LogMedium("No EventListener found to remove for event type: " + eventType);
        }
    }
}

public class EventListener
{

    public string eventType = string.Empty;
    public System.Action<CoreEvent> callFunction = null;

    public EventListener(string eventType, System.Action<CoreEvent> callFunction)
    {
        this.eventType = eventType;
        this.callFunction = callFunction;
    }

    public void Dispatch(CoreEvent coreEvent)
    {
        // Plain string equality decides whether this listener reacts, so every listener sees every
        // event.
        if (coreEvent.eventType == this.eventType)
        {
            Debugger.LogHigh(" -> listener found for " + this.eventType);
            callFunction(coreEvent);
        }
    }
}
