using System.Collections.Generic;
using Caltalia.Core.Android.Helpers;
using Sdk.Pendo.IO;

namespace Parent.Android.Helpers
{
    /// <summary>
    /// Hands the visitor to the Pendo SDK, which MainActivity starts with Pendo.InitSDK.
    /// </summary>
    public class PendoHelper : IPendoHelper
    {
        public void SwitchVisitor(string visitorId, string accountId,
            IDictionary<string, Java.Lang.Object> visitorData,
            IDictionary<string, Java.Lang.Object> accountData)
        {
            Pendo.SwitchVisitor(visitorId, accountId, visitorData, accountData);
        }
    }
}
