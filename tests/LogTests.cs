/*
 * Configures log4net in code for this assembly's repository, with a rolling file appender in a
 * temporary folder. It writes one error through Log.Error and checks the formatted line, then
 * checks that Log.RemoveOldLogs deletes a backdated rolled file and keeps the live one. The
 * configuration is reset in finally so later tests do not log through this appender.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Logger;
using Xunit;

public class LogTests
{
    [Fact]
    public void ErrorsReachTheRollingFileAndOldLogsAreRemoved()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        var appender = new RollingFileAppender { Name = "RollingLogFileAppender", File = Path.Combine(folder, "launcher.log"), Layout = new PatternLayout("%level %message%newline") };
        // ActivateOptions has to run before the appender is used.
        appender.ActivateOptions();
        var repository = LogManager.GetRepository(Assembly.GetExecutingAssembly());
        BasicConfigurator.Configure(repository, appender);
        try
        {
            Log.Error(MethodBase.GetCurrentMethod(), "sign-in failed", "", new InvalidOperationException("invalid_grant"));
            // Polls up to 50 times at 100 ms, because the line may reach the file after Error
            // returns.
            for (int i = 0; i < 50 && !File.ReadAllText(appender.File).Contains("invalid_grant"); i++)
                Thread.Sleep(100);
            Assert.Contains("ERROR ErrorsReachTheRollingFileAndOldLogsAreRemoved(LogTests) sign-in failed", File.ReadAllText(appender.File));

            string old = Path.Combine(folder, "launcher.log.20200101");
            File.WriteAllText(old, "old");
            // Seven months back puts the file past whatever age RemoveOldLogs removes, while the
            // live log keeps its current time.
            File.SetLastWriteTime(old, DateTime.Now.AddMonths(-7));
            Assert.True(Log.RemoveOldLogs(MethodBase.GetCurrentMethod()));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(appender.File));
        }
        finally
        {
            repository.ResetConfiguration();
        }
    }
}
