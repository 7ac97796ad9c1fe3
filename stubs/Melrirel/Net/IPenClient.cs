// Stand-in for the pen maker's SDK (outside code): the client/controller interfaces and the
// protocol enum, with only the members this project calls.
namespace Melrirel.Net
{
    /// <summary>A link to one pen (Bluetooth here, a serial dongle in src's HIDPenClient).</summary>
    public interface IPenClient
    {
        IPenController PenController { get; set; }
        bool Alive { get; }
    }

    /// <summary>The pen-side logic a client hands its traffic to.</summary>
    public interface IPenController
    {
        IPenClient PenClient { get; set; }
        Protocols Protocol { get; set; }
        void OnDataReceived(byte[] buff);
    }

    public enum Protocols
    {
        V1, V2
    }
}
