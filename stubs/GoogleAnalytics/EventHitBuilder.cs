// Stand-in for EventHitBuilder (Google Analytics v4 plugin for Unity): an event hit being built.
public class EventHitBuilder
{
    public string category { get; private set; }

    public string action { get; private set; }

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        action = eventAction;
        return this;
    }
}
