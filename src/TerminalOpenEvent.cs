/// <summary>
/// Field-less readonly struct; every instance holds the same value.
/// </summary>
public readonly struct TerminalOpenEvent
{
}
