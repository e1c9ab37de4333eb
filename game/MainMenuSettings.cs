internal static class MainMenuSettings
{
    /// <summary>
    /// Stays None until the menu, or batch mode, picks a mode.
    /// </summary>
    public static StartMode Mode = StartMode.None;
}

internal enum StartMode
{
    None,
    Host, // just network host without player
    HostSingleplayer, // network host with player
    Client,
    Server
}
