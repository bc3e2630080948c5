namespace CoreUtil
{
  /// <summary>
  /// The running server as the settings see it. The server core sets Instance when it starts;
  /// it stays null in a process that runs no server.
  /// </summary>
  public abstract class ServerImp
  {
    public static ServerImp Instance { get; protected set; }

    /// <summary>
    /// Starts the mobile services again with the current settings.
    /// </summary>
    public abstract void InitializeMobile();
  }
}
