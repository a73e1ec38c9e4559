/// <summary>
/// Immutable event payload carrying one string that describes the detected interactor.
/// </summary>
public readonly struct InteractiorDetectedEvent
{
    public readonly string InteractorInfo;

    public InteractiorDetectedEvent(string interactorInfo)
    {
        InteractorInfo = interactorInfo;
    }
}
