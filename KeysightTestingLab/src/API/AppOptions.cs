/*
 * Turns command-line arguments into a ConfigurationContext. The first element is dropped as the
 * application path, and the list is then consumed from the front. A recognised flag, matched
 * case-insensitively, removes itself before reading its value. The removal at the end of each pass
 * then drops that value, while an unknown token is dropped on its own.
 */
using Keysight.TestingLab.Common.Contexts;
using System;
using System.Collections.Generic;

namespace Keysight.TestingLab.API
{
    public class AppOptions
    {
        public static ConfigurationContext Parse(string[] argArray)
        {
            Common.ExtensionMethods.ExceptionBuilder.ArgThrowOnNull(argArray, "");
            List<string> args = new List<string>(argArray);
            ConfigurationContext configuration = new ConfigurationContext();
            if (args.Count > 0)
            {
                //the first is app path.
                args.RemoveAt(0);
            }
            while (args.Count > 0)
            {
                switch (args[0].ToLower())
                {
                    // For example, "-NMPort 8042" sets LocalNodeManagerPort to "8042" and removes
                    // both tokens. If a value-taking flag is the last token, args[0] fails on the
                    // empty list.
                    case "-nmport":
                        args.RemoveAt(0);
                        configuration.LocalNodeManagerPort = args[0];
                        break;
                    case "-applicationid":
                        args.RemoveAt(0);
                        configuration.ApplicationId = args[0];
                        break;
                    case "-workerserviceuuid":
                        args.RemoveAt(0);
                        configuration.WorkerServiceUuid = args[0];
                        break;
                    case "-debug":
                        configuration.DebugMode = true;
                        break;
                }
                args.RemoveAt(0);
            }
            return configuration;
        }
    }
}
