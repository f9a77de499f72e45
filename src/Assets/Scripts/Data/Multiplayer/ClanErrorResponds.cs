/*
 * Reads a clan cloud-script reply into an error code and a message. If FunctionResult is a JSON
 * object with FailID, Code is that value and Message is the Fail text, or empty when Fail is
 * absent. An object without FailID gives Code 0 and an empty message. Anything that is not a JSON
 * object, null included, leaves the struct at its defaults: Code 0 and a null Message.
 */
using System;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UserGenericData = DorlaVia.Server.Playfab.PlayfabManager.UserGenericData;

namespace Assets.Scripts.Data.Multiplayer
{
    using UnityEngine;
    using DorlaVia.Server.Playfab;
    using System;
    using PlayFab.ClientModels;
    public struct ClanErrorResponds
    {
        public string Message;
        public int Code;

        public static ClanErrorResponds ParseResponds(PlayFab.ClientModels.ExecuteCloudScriptResult responds)
        {
            // The responds argument itself must not be null; only its FunctionResult is
            // type-checked.
            return ParseResponds(responds.FunctionResult);
        }

        public static ClanErrorResponds ParseResponds(System.Object respondsResult)
        {
            var errorResult = new ClanErrorResponds();
            System.Object resultHolder;
            var result = respondsResult as PlayFab.Json.JsonObject;
            if (result != null)
            {
                if (result.TryGetValue("FailID", out resultHolder))
                {
                    // For example, {"FailID": 3, "Fail": "Full"} gives Code 3 and Message "Full".
                    errorResult.Code = Convert.ToInt32(resultHolder);
                    if (result.TryGetValue("Fail", out resultHolder))
                    {
                        errorResult.Message = Convert.ToString(resultHolder);
                    }
                    else
                    {
                        errorResult.Message = string.Empty;
                    }
                }
                else
                {
                    errorResult.Code = 0;
                    errorResult.Message = string.Empty;
                }
            }

            return errorResult;
        }
    }

    
}
