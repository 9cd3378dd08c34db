/*
 * Logger that writes each message as one line to standard output.
 */
using System;

namespace ZenvoTro.SetupActions
{
    public class StandardOutputLogger : ISetupActionsLogger
    {
        public void Log(string log)
        {
            Console.WriteLine(log);
        }
    }
}
