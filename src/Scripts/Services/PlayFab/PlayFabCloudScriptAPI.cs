/*
 * Packs an endpoint, method, headers and body into a PlayFab CloudScript request and defines the
 * fields of the reply.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace SiegeCastles
{
	[Serializable]
	public class CloudScriptCall
	{
		public string Body;
		public string Endpoint;
		public Dictionary<string, string> Headers;
		public string Method;

		/// <summary>
		/// The function name is fixed. The anonymous object's property names become the parameter
		/// keys, and the app version from Application.version is added to them.
		/// </summary>
		public ExecuteCloudScriptRequest ToCloudScriptRequest()
		{
			return new ExecuteCloudScriptRequest
			{
				FunctionName = "MatchMakingCall",
				FunctionParameter = new
				{
					Endpoint,
					Headers,
					Body,
					ClientVersion = Application.version,
					Method
				}
			};
		}
	}

	[Serializable]
	public class CloudScriptResponse
	{
		public string data;
		public string message;
		public int status_code;
	}
}
