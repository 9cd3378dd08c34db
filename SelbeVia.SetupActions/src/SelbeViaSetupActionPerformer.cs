/*
 * Parses command-line arguments into a SelbeViaSetupInfo and runs the requested action, turning
 * the outcome into an exit code. Process logs the raw arguments and the process command line, then
 * gives the default web proxy the current user's network credentials before parsing. PerformAction
 * returns 0 after SetGeneralInfo, the generator's own result for GenerateIssFiles, and -1 on a
 * parse failure or any exception. PerformAction is virtual, so a subclass can change the dispatch.
 */
using CommandLine;
using ZenvoTro.SetupActions;
using System;
using System.Net;

namespace SelbeVia.SetupActions
{
    public class SelbeViaSetupActionPerformer
    {
        public int Process(string[] args)
        {
            ISetupActionsLogger logger = new StandardOutputLogger();
            logger.Log("launching SetupActions with parameters " + string.Join(" ", args));
            logger.Log("CommandLine = " + Environment.CommandLine);
            // Set default proxy credentials for all requests
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            if (!Parser.TryParse(args, out SelbeViaSetupInfo setupInfo))
            {
                logger.Log("failed to parse command line");
                return -1;
            }
            return PerformAction(setupInfo, logger);
        }

        public virtual int PerformAction(SelbeViaSetupInfo setupInfo, ISetupActionsLogger logger)
        {
            try
            {
                switch (setupInfo.Action)
                {
                    case SelbeViaSetupAction.SetGeneralInfo:
                        SettingsService.SetGeneralInfo(setupInfo, logger);
                        break;
                    case SelbeViaSetupAction.GenerateIssFiles:
                        // The generator gets the enum's member names, here SetGeneralInfo and
                        // GenerateIssFiles, together with the argument type.
                        string[] setupActionNames = Enum.GetNames(typeof(SelbeViaSetupAction));
                        return IssFilesGenerationService.GenerateIssFiles(typeof(SelbeViaSetupInfo), setupActionNames, logger);
                    default:
                        throw new NotSupportedException("this action is not supported");
                }
                return 0;               
            }
            catch (Exception error)
            {
                // Exceptions from either action are logged with their full text and turned into -1
                // instead of propagating. This includes the NotSupportedException for an unknown
                // action value.
                logger.Log(error.ToString());
                return -1;
            }
        }        
    }
}
