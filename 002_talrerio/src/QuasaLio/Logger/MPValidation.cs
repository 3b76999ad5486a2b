/*
 * Checks server ResponseDetails for errors and decides whether to alert the user, reading the
 * error from ResponseMessage.Error. Error codes that parse to an integer from 1000 to 1100
 * inclusive are treated as silent: the alerting methods skip them, and SkipErrorCode and SkipError
 * report true for them. On their failure paths the async methods hide the shared loader through
 * MPLoader, either before returning or before showing a CustomAlertManager dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Entity;
using Xamarin.Forms;
using talrerio.im.Helpers;
using talrerio.im.Db_Entity;
using Newtonsoft.Json;
using System.Net;
using QuasaLio.Helpers;
namespace QuasaLio.Logger
{
    public class MPValidation
    {
        /// <summary>
        /// To get validation on API response in case of Login
        /// </summary>        
        public static bool isValidLoginResponse(ResponseDetails response)
        {
            // True only when a response exists and carries no error object; the error text and the
            // status are not examined.
            if (response != null && response.ResponseMessage.Error == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// To get validation on API response
        /// </summary>        
        public static async Task<bool> IsValidResponse(ResponseDetails response, string message = "", bool showErrorMessage = false)
        {

            // A missing response returns false without an alert but still hides the loader.
            if (response == null)
            {
                MPLoader.HideLoader();
                return false;
            }

            // An error always yields false. An alert is shown only when showErrorMessage is set
            // and the top-level error text is not blank.
            if (response.ResponseMessage.Error != null)
            {
                //Show Alert message in case of error message
                if (!string.IsNullOrWhiteSpace(response.ResponseMessage.Error._ErrorMsg) && showErrorMessage)
                {
                    int responseCode;

                    //skip error code of 1000 to 1100
                    if (int.TryParse(response.ResponseMessage.Error._ErrorCode, out responseCode))
                    {
                        // Codes inside 1000 to 1100 are silent: code 1050 shows nothing, while 999
                        // or 1101 reach the alert.
                        if (responseCode < 1000 || responseCode > 1100)
                        {
                            MPLoader.HideLoader();
                            if (response.ResponseMessage.Error != null && response.ResponseMessage.Error.ErrorDetails != null && response.ResponseMessage.Error.ErrorDetails.ErrorDetail != null)
                            {
                                // Detail messages replace any message the caller supplied; details
                                // "A" and "B" become "A;B".
                                message = string.Join(";", response.ResponseMessage.Error.ErrorDetails.ErrorDetail.Select(e =>
                                {
                                    return e._ErrorMsg;
                                }));
                            }
                            // An empty message falls back to the top-level error text.
                            var error = message == "" ? response.ResponseMessage.Error._ErrorMsg : message;

                            await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, error, AppResources.OkButtonTitle);
                        }
                    }
                    else
                    {
                        // A code that is not numeric is never treated as silent, so the alert
                        // shows the caller's message or the top-level text.
                        MPLoader.HideLoader();
                        var error = message == "" ? response.ResponseMessage.Error._ErrorMsg : message;
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.MPErrorTitle, error, AppResources.OkButtonTitle);
                    }
                }

                // This is reached on every error path, including silent codes, so the loader is
                // hidden even when no alert appeared.
                MPLoader.HideLoader();
                return false;
            }

            // A successful response leaves the loader as it is.
            return true;
        }

        /// <summary>
        /// To check valid response
        /// </summary>
        /// <returns><c>true</c>, if response message o k was ised, <c>false</c> otherwise.</returns>
        /// <param name="response">Response.</param>
        public static bool IsResponseMessageOK(ResponseDetails response)
        {
            // Besides having no error, the response needs status text equal to
            // HttpStatusCode.OK.ToString(), which is the enum name "OK"; a text such as "200"
            // fails.
            if (response != null && response.ResponseMessage.Error == null)
            {
                if (response.ResponseMessage.Status._Text == HttpStatusCode.OK.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// To Show alert message on login failure
        /// </summary>        
        public static async Task ShowAlertOnLoginAsync(ResponseDetails response, string message = "")
        {
            // A missing response counts as a login failure and shows the generic
            // invalid-credentials alert.
            if (response == null)
            {
                MPLoader.HideLoader();
                await CustomAlertManager.Instance.DisplayAlert(AppResources.LoginFailed, AppResources.InvalidCredentials, AppResources.OkButtonTitle);
                return;
            }

            // A response without an error does nothing. For an error with a numeric code outside
            // 1000 to 1100, the fixed invalid-credentials text is shown instead of the server's
            // message. Unlike IsValidResponse, an empty message or a non-numeric code shows
            // nothing.
            if (response.ResponseMessage.Error != null)
            {
                int responseCode;

                // To not show alert on message with code between 1000 to 1100
                if (response.ResponseMessage.Error._ErrorMsg != null && response.ResponseMessage.Error._ErrorMsg != "" &&
                    int.TryParse(response.ResponseMessage.Error._ErrorCode, out responseCode))
                {
                    if (responseCode < 1000 || responseCode > 1100)
                    {
                        MPLoader.HideLoader(); //To hide loader
                        await CustomAlertManager.Instance.DisplayAlert(AppResources.LoginFailed, AppResources.InvalidCredentials, AppResources.OkButtonTitle);
                    }
                }


                MPLoader.HideLoader();
            }
        }

        /// <summary>
        /// To skip error code of 1000 to 1100
        /// </summary>        
        public static bool SkipErrorCode(ResponseDetails response)
        {
            // With no response, nothing is skipped.
            if (response == null)
            {
                return false;
            }

            int responseCode; // To skip error code of 1000 to 1100
            if (response.ResponseMessage.Error != null && response.ResponseMessage.Error._ErrorMsg != null && response.ResponseMessage.Error._ErrorMsg != "" && int.TryParse(response.ResponseMessage.Error._ErrorCode, out responseCode))
            {
                // The bounds are inclusive: 1000 and 1100 return true and 1101 returns false. An
                // empty message or a non-numeric code also returns false.
                if (responseCode >= 1000 && responseCode <= 1100)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// To skip error code of 1000 to 1100
        /// </summary>        
        public static bool SkipError(MPError error)
        {


            int responseCode; // To skip error code of 1000 to 1100
            // Applies the same test as SkipErrorCode directly to an MPError; a null error returns
            // false.
            if (error != null && error._ErrorMsg != null && error._ErrorMsg != "" && int.TryParse(error._ErrorCode, out responseCode))
            {
                if (responseCode >= 1000 && responseCode <= 1100)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
    }
}
