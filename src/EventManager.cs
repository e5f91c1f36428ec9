/*
 * Maps event codes to handlers. Registering the same code twice chains both delegates, which then
 * run in registration order on Invoke.
 */
using System.Collections.Generic;

public class EventManager
{
    private readonly Dictionary<EventCode, ActionCallback> handlers = new Dictionary<EventCode, ActionCallback>();

    public void Register(EventCode code, ActionCallback callback)
    {
        handlers[code] = handlers.TryGetValue(code, out ActionCallback registered) ? registered + callback : callback;
    }

    /// <summary>
    /// Returns false when nothing is registered for the code.
    /// </summary>
    public bool Invoke(EventCode code)
    {
        if (!handlers.TryGetValue(code, out ActionCallback callback))
        {
            return false;
        }
        callback();
        return true;
    }
}
