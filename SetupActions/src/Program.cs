/*
 * Logs the raw arguments, gives the default web proxy the current user's network credentials, then
 * parses the arguments into setup info whose action's result becomes the process exit code.
 */
using CommandLine;
using ZenvoTro.SetupActions;
using SelbeVia.SetupActions;
using System;
using System.Net;

namespace SetupActions
{
	class Program
	{
		public static int Main(string[] parameters)
		{
			ISetupActionsLogger log = new StandardOutputLogger();
			log.Log("launching SetupActions with parameters " + string.Join( " ", parameters ));
			log.Log("CommandLine = " + Environment.CommandLine);
			// Set before the performer runs, so its requests through the default proxy carry these
			// credentials.
			WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
			SelbeViaSetupInfo setupInfo;
			if( !Parser.TryParse( parameters, out setupInfo ) )
			{
				log.Log("failed to parse command line");
				// No action runs when parsing fails.
				return -1;
			}
			SelbeViaSetupActionPerformer actionsPerformer = new SelbeViaSetupActionPerformer();
			return actionsPerformer.PerformAction( setupInfo, log );
		}
	}
}
