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
        // Logging is configured from the "<exe path>.config" file before Core is created, so
        // everything Core logs goes through that setup.
        log4net.Config.XmlConfigurator.Configure(log4net.LogManager.GetRepository(System.Reflection.Assembly.GetEntryAssembly()), new System.IO.FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location + ".config"));
        using (var core = new Core())
        {
            core.Run();
        }
    }

    #endregion
}
