namespace ReasonLauncher;

/// <summary>
///     Represents the download state of a game
/// </summary>
public enum DownloadState
{
    Installed = 0,
    Notinstalled = 1
}

/// <summary>
/// Values are implicit, so inprogress is 0 and is what an unset field holds.
/// </summary>
public enum DownloadProgress
{
    inprogress,
    ready
}

/// <summary>
///     Represents the authentication mode for the launcher
/// </summary>
public enum AuthMode
{
    Logged = 0,
    Offline = 1
}

/// <summary>
///     Represents the type of game
/// </summary>
public enum GameType
{
    Zero_falls = 0,
    Zero_falls_demo = 1
}
