using System;
using System.Collections.Generic;
using talrerio.im.Entity;

namespace Plugin.RestClient
{
    /// <summary>
    /// Request payload in the server's XML-to-JSON form: one key, named after the element, that
    /// holds the payload. A list of issues sent as "Invs" becomes {"Inv":[…]}, a replenishment sent
    /// as "FreeIssues" becomes {"FreeIssue":{…}}. Serialised as a dictionary, so the serializer
    /// settings of the caller still apply to the payload.
    /// </summary>
    public class Envelope<T> : Dictionary<string, object>
    {
        static readonly Dictionary<Type, string> ElementNames = new Dictionary<Type, string>
        {
            { typeof(IssueInv), "Inv" },
            { typeof(ReturnInv), "Inv" },
            { typeof(CycleCountInv), "Inv" },
            { typeof(ReplenishInventory), "FreeIssue" },
            { typeof(PostRestockReq), "RestockReq" },
            { typeof(PostTransferReq), "TransferReq" },
            { typeof(PostNotificationItem), "Notification" },
        };

        public Envelope(T payload)
        {
            // For a list the element type names the key.
            var elementType = typeof(T).IsGenericType ? typeof(T).GetGenericArguments()[0] : typeof(T);
            Add(ElementNames[elementType], payload);
        }
    }
}
