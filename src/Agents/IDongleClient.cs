namespace Agent.Agents
{
    /// <summary>
    /// Marks a client that reaches its pen through a USB dongle (HIDPenClient). Nothing calls a
    /// client through this interface, so it declares no members.
    /// </summary>
    public interface IDongleClient
    {
    }
}
