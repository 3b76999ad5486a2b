/*
 * Fetches one page of inventory items or users from DataManager and returns the rows together with
 * the server's total record count. Each instance fixes a paging window (startIndex and range) when
 * it is constructed. The results are wrapped as new DataSource instances that each hold one Item
 * and no paging values. Both fetch methods first reload configurationEntity from the
 * ConfigurationManager singleton, then use its company, token, endpoint and location settings for
 * the request.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using talrerio.im.Helpers;
using QuasaLio.Logger;
using talrerio.im.DM;
using talrerio.im.Utility;
using talrerio.im.Entity;
using System.Linq;

namespace talrerio.im.Controls
{
    public class DataSource
    {
        /// <summary>
        /// Page size given to the constructor. In GetInventoryDetailList it overrides the
        /// configured size only when it is above zero.
        /// </summary>
        private readonly int? endIndex;
        private readonly int? startIndex;
        public Configuration configurationEntity;
        public int automationIndex { get; set; }
        public Item itemDetails { get; set; }

        public User userDetails { get; set; }

        /// <summary>
        /// Fills itemDetails for a result row, or startIndex and range for an object used to run a
        /// fetch. Any argument left null stays null.
        /// </summary>
        public DataSource(Item items = null, int? startIndex = null, int? range = null, User users = null)
        {
            itemDetails = items;
            this.startIndex = startIndex;
            endIndex = range;
            userDetails = users;
        }

        public async Task<(List<DataSource>, int)> GetInventoryDetailList(string searchstr = null, Loc destinationLoc = null, Loc sourceLoc = null,AppLoader loader = null, bool afterTransaction = false)
        {
            List<DataSource> dataSources = new List<DataSource>();
            ResponseDetails responseDetails = new ResponseDetails();

            try
            {
                configurationEntity = ConfigurationManager.Instance.Configuration;
                // After a transaction the base size is 0; otherwise it is the configured
                // DefaultIndex converted to int.
                int endIndex = afterTransaction ? 0 : Convert.ToInt32(configurationEntity.DefaultIndex);
                // A positive range from the constructor wins. For example, range 20 with
                // DefaultIndex 10 gives 20, and a null range with afterTransaction true gives 0.
                endIndex = (this.endIndex > 0 && this.endIndex != null) ? Convert.ToInt32(this.endIndex) : endIndex;
                if(configurationEntity.TransactionType == TransactionType.CreateTransfer)
                {
                    // For CreateTransfer, sourceLoc must be non-null here, and destinationLoc must
                    // also be non-null when the source is synced. Synced source locations query
                    // location items between the two IDs; any other source falls back to issued
                    // items at the default location.
                    if(configurationEntity.SyncedLocationList.Any(x => x.ID == sourceLoc.ID))
                    {
                        // Convert.ToInt32 on a null startIndex yields 0, so an unset start means
                        // the first record.
                        responseDetails = await DataManager.Instance.GetLocationsItemDetails(configurationEntity.CurrentCompany, configurationEntity.Token
                    , configurationEntity.AppEndPoint, Convert.ToInt32(this.startIndex), endIndex, searchstr,destinationLoc.ID,sourceLoc.ID, false);
                    }
                    else
                    {
                        responseDetails = await DataManager.Instance.GetIssuedItemDetails(configurationEntity.CurrentCompany, configurationEntity.Token
                        , configurationEntity.AppEndPoint, configurationEntity.DefaultLocation,
                        Convert.ToInt32(this.startIndex), endIndex, searchstr, false);
                    }
                }
                else
                {
                    responseDetails = await DataManager.Instance.GetIssuedItemDetails(configurationEntity.CurrentCompany, configurationEntity.Token
                    , configurationEntity.AppEndPoint, configurationEntity.DefaultLocation,
                    Convert.ToInt32(this.startIndex), endIndex, searchstr, false);
                }

                // Rows are built only when the response passes MPValidation and carries an Items
                // container. Otherwise the method returns an empty list and a total of 0.
                if (MPValidation.isValidLoginResponse(responseDetails) && responseDetails.ResponseMessage.Body.Items != null)
                {
                    for (int i = 0; i < responseDetails.ResponseMessage.Body.Items.Item.Count; i++)
                    {
                        dataSources.Add(new DataSource(responseDetails.ResponseMessage.Body.Items.Item[i]));
                    }
                }
                else
                {
                    return (dataSources, 0);
                }
            }
            catch
            {
                // Hides the shared loader before rethrowing with its original stack trace, so a
                // failed fetch does not leave the loader showing.
                AppLoaderViewModel.Instance.LoaderVisibility = false;
                throw;
            }
            // An unparsable or missing _TotalRecords counts as 0. For example, "57" gives 57.
            int total = int.TryParse(responseDetails.ResponseMessage.Status._TotalRecords, out int value) ? value : 0;
            return (dataSources, total);
        }


        public async Task<(List<User>, int)> GetUserList(string searchStr = null)
        {
            Common common = new Common();
            try
            {
                configurationEntity = ConfigurationManager.Instance.Configuration;
                // Uses the stored startIndex and range directly, with null becoming 0. Unlike the
                // inventory fetch, there is no DefaultIndex fallback.
                ResponseDetails responseDetails =
                    await DataManager.Instance.GetUserDetailsList(configurationEntity.CurrentCompany, configurationEntity.Token, configurationEntity.AppEndPoint, configurationEntity.DefaultLocation, Convert.ToInt32(startIndex), Convert.ToInt32(endIndex), searchStr);

                // Success means the status text equals "OK", the string form of HttpStatusCode.OK,
                // and a Users container is present.
                if (responseDetails != null && responseDetails.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()) && responseDetails.ResponseMessage.Body.Users != null)
                {
                    List<User> list = responseDetails.ResponseMessage.Body.Users.User;
                    int total = int.TryParse(responseDetails.ResponseMessage.Status._TotalRecords, out int value) ? value : 0;
                    return (list, total);
                }
                else
                {
                    if (responseDetails != null && responseDetails.ResponseMessage.Error != null)
                        App.LoggingService.Info($"Error getting Users: {responseDetails.ResponseMessage.Error._ErrorMsg}");
                    // Returns a null list, not an empty one, so callers must check for null before
                    // using it.
                    return (null, 0);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
