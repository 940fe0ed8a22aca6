/*
 * Configures log4net in code rather than from a config file. It attaches one size-based rolling
 * file appender to the root logger at Info level.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System.IO;

namespace Keysight.TestingLab.API.Logger
{
    public class LogConfiguration
    {
        public static void Setup()
        {
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            var patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = "%date [THREAD: %thread] %-5level %logger - %message%newline";
            patternLayout.ActivateOptions();

            var roller = new RollingFileAppender();
            roller.AppendToFile = false;
            // The path is relative and points to a Logs folder beside the parent of the working
            // location.
            roller.File = "..\\Logs\\EventLog.txt";
            roller.Layout = patternLayout;
            // At most five 1GB backups are kept in addition to the active file.
            roller.MaxSizeRollBackups = 5;
            roller.MaximumFileSize = "1GB";
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;
            // A static name keeps writing to EventLog.txt; older content moves into numbered
            // backups.
            roller.StaticLogFileName = true;
            // log4net applies the property values set above only once ActivateOptions is called.
            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);

            // Debug messages are dropped; Info and higher are written.
            hierarchy.Root.Level = Level.Info;
            hierarchy.Configured = true;
        }

    }
}
