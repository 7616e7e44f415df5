/*
 * Declares the call that switches the current visitor and account, each with its own key-value
 * data.
 */
using System.Collections.Generic;

namespace Caltalia.Core.Android.Helpers
{
    public interface IPendoHelper
    {
        void SwitchVisitor(string visitorId, string accountId,
        IDictionary<string,Java.Lang.Object> visitorData,
        IDictionary<string,Java.Lang.Object> accountData);
    }
}
