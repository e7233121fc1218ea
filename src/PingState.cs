/// <summary>
/// State of the connection test to the resource server.
/// </summary>
public enum PingState
{
    PingOk,
    PingIng,
    CanNotConnectServer,
}
