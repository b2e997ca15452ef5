// Stand-in for the Parse SDK (Parse): client set-up, cloud calls and errors, answered in-process by ParseServer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseClient
    {
        public struct Configuration
        {
            public string Server;
            public string ApplicationId;
            public string WindowsKey;
        }

        // Recorded only: ParseServer answers whatever the address, and calls made before this still work.
        public static Configuration CurrentConfiguration { get; private set; }

        public static void Initialize(Configuration configuration)
        {
            CurrentConfiguration = configuration;
        }
    }

    public class ParseInitializeBehaviour : MonoBehaviour
    {
        public string applicationID;
        public string dotnetKey;
    }

    public static class ParseCloud
    {
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            try
            {
                // The task is already finished when it is returned, because ParseServer.Call runs
                // before it; the Parse SDK instead calls the server over the network.
                return Task.FromResult(ParseServer.ConvertTo<T>(ParseServer.Call(name, parameters)));
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            OtherCause = -1,
            ObjectNotFound = 101,
            ScriptFailed = 141,
            AccountAlreadyLinked = 208
        }

        public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }
}
