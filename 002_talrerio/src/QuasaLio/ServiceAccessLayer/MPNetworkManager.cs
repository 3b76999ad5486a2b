/*
 * Tracks outgoing HTTP requests by their request content, so a call cut off while the app was
 * inactive can be sent again. A lazily created singleton subscribes to MessagingCenter messages
 * that set and clear an inactive flag. DialeFailCall first waits in BlockAsync until the flag
 * clears. It then takes the first uncompleted call it finds, removes it from the table and sends
 * it again through the Common instance that made it.
 */
using talrerio.im;
using talrerio.im.DM;
using talrerio.im.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuasaLio.ServiceAccessLayer
{
    class MPNetworkManager
    {
       
        /// <summary>
        /// Created on the first access to Shared, which also registers the message subscriptions in
        /// the constructor.
        /// </summary>
        static  MPNetworkManager shared;
        public static MPNetworkManager Shared
        {
            get
            {
                if (shared == null)
                {
                    shared = new MPNetworkManager();
                }
                return shared;
            }
        }
        private MPNetworkManager()
        {

            // Sender and message names must match these strings exactly.
            // ApplicationResignActivation sets the flag and ApplicationActive clears it.
            MessagingCenter.Subscribe<string,string>("MPNotifcation", "ApplicationResignActivation", (sender, arg) =>
            {
                IsApplicationResigneActive = true;
             
            });

            MessagingCenter.Subscribe<string, string>("MPNotifcation", "ApplicationActive", (sender, arg) =>
            {
                IsApplicationResigneActive = false;
            });
        }
        /// <summary>
        /// Keyed by request content, so two requests with identical content share one entry.
        /// </summary>
        Dictionary<string, MPCurrentCall> currentCalls = new Dictionary<string, MPCurrentCall>();
        bool IsApplicationResigneActive;

        public void SetCurrentCall(string token , string appUrl, string requestContent, talrerio.im.Utility.Common parent)
        {
            // If an entry for this content already exists, it is kept as it is, and the new token,
            // URL and parent are not stored.
            if (currentCalls.TryGetValue(requestContent, out MPCurrentCall request))
            {
                currentCalls[requestContent] = request;
            }
            else
            {
                MPCurrentCall request1 = new MPCurrentCall(token, appUrl ,requestContent , parent);
                currentCalls.Add(requestContent, request1);
            }
        }


        /// <summary>
        /// Removing content that is not tracked does nothing.
        /// </summary>
        public void RemoveCurrentCall(string requestContent)
        {
            if (currentCalls.TryGetValue(requestContent, out MPCurrentCall request))
            {
                currentCalls.Remove(requestContent);
             }
        }

        public async Task<ResponseDetails> DialeFailCall()
        {
            await  BlockAsync();
            foreach (KeyValuePair<string, MPCurrentCall> entry in currentCalls)
            {
                MPCurrentCall request = entry.Value;
                if (request.IsCompleted == false)
                {
                    talrerio.im.Utility.Common parent = request.Parent;

                    App.LoggingService.Debug("Failed call in due to lock screen");
                    string sentenceDebugs = $"Appurl = {request.AppUrl}";
                    App.LoggingService.Debug(sentenceDebugs);
                    RemoveCurrentCall(entry.Key);
                    // Only one call is sent again per invocation. Its entry is removed and the
                    // method returns right away with that call's response.
                    return await parent.GetHttpContentResponse(request.Token, request.AppUrl, entry.Key);
                }
            }

            // Returns null when no tracked call is uncompleted, including when the table is empty.
            return null;
        }

        public async Task BlockAsync()
        {
            // Checks the flag over and over on a thread-pool thread, logging on every pass, so the
            // await ends only after the flag is cleared.
            await Task.Run(()=> {
                while (IsApplicationResigneActive){
                    App.LoggingService.Debug("Failed call in due to lock screen");
                }
            });
          
        }

        public bool IsNeedToDialCallFail()
        {
            return IsApplicationResigneActive;
        }
    }

    /// <summary>
    /// Holds what is needed to send a request again: the token, the URL, the content used as its
    /// key, and the Common instance that sent it.
    /// </summary>
    class MPCurrentCall
    {
        public MPCurrentCall(string token , string appurl , string requestContent  , talrerio.im.Utility.Common parent)
        {
            IsCompleted = false;
            RequestContent = requestContent;
            this.Token = token;
            this.AppUrl = appurl;
            this.Parent = parent;
        }

        public  bool IsCompleted;
        public  string RequestContent;

        public  string Token;


        public  string AppUrl;


        public  talrerio.im.Utility.Common Parent;

        /// <summary>
        /// This is the only method here that sets IsCompleted. DialeFailCall skips completed calls.
        /// </summary>
        public void SetCompleted()
        {
            IsCompleted = true;
        }

    }

   
}
