/*
 * Enumerations for the state of a direct connection and for the HTTP verb of a request.
 */
namespace LORDALIX.FASD.Cockpit.Communication
{
    public enum enumDirectConnectionStatus
    {
        Unknown=-1,
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        ClosingConnection = 3,
    }

    public enum enumHttpMethod
    {
        get,
        put,
        post,
        delete,
    }
}
