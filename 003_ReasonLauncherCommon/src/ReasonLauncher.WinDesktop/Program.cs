namespace ReasonLauncher;

using System;

/// <summary>
///     Provides the main entry point for the application.
/// </summary>
public static class Program
{
    #region Main method

    /// <summary>
    ///     Entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        using (var core = new Core())
        {
            core.Run();
        }
    }

    #endregion
}
