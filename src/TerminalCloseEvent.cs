/// <summary>
/// Readonly struct with no fields, so any two instances are equal.
/// </summary>
public readonly struct TerminalCloseEvent
{
}
