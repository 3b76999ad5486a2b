/*
 * Stores work tickets and their child records in a local SQLite store, and reads ticket data back
 * through SQL views. Save walks an incoming list. A ticket whose ID is not stored yet has its
 * children stamped with its ID and is inserted, and each child then goes through its own service,
 * reached through DataManager.Instance. A ticket that is already stored goes to UpdateWorkTicket.
 * Stored tickets whose ticket number is missing from the list are then deleted. The partial update
 * methods use a WorkOrderSubEntity value to choose which children to rewrite, and they replace
 * item and material rows by deleting the ticket's existing rows first. The view-creation methods
 * must run before the queries that read those views.
 */
using System;
using EvleLio.Utils;
using System.Threading.Tasks;
using EvleLio.Entity.FS;
using SQLite;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using EvleLio.Models;

namespace EvleLio.DatabaseService.FS
{
    public class WorkTicketService : Repository<WorkTicket>
    {
        /// <summary>
        /// Save work ticket with all childs if not exists else update
        /// </summary>
        /// <param name="workTickets"></param>
        /// <returns></returns>
        public async Task Save(List<WorkTicket> workTickets, bool deleteAttachments = false)
        {
            // Whether a ticket exists is decided by looking up its ID. A ticket that is not found
            // takes the full insert path. One that is found goes to UpdateWorkTicket, which
            // receives deleteAttachments.
            foreach (var ticket in workTickets)
            {
                if (await Get(x => x.ID == ticket.ID) == null)
                {
                    // The local timestamp is set only on first insert, because UpdateWorkTicket
                    // does not copy DateTime.
                    ticket.DateTime = DateTime.Now;

                    // Each child gets the ticket's ID as its foreign key before
                    // InsertWithChildren, so rows written with the parent already point at it.
                    // Every child is null-checked because any of them may be absent from the
                    // incoming data.
                    if (ticket.Payment != null)
                        ticket.Payment.TicketID = ticket.ID;
                    if (ticket.JobSite != null)
                        ticket.JobSite.TicketID = ticket.ID;
                    if (ticket.Contact != null)
                        ticket.Contact.TicketID = ticket.ID;
                    if (ticket.Priority != null)
                        ticket.Priority.TicketID = ticket.ID;
                    if (ticket.PromisedTime != null)
                        ticket.PromisedTime.TicketID = ticket.ID;
                    if (ticket.Discount != null)
                        ticket.Discount.TicketID = ticket.ID;
                    if (ticket.Customer != null)
                    {
                        ticket.Customer.TicketID = ticket.ID;
                        // The customer's contact is keyed by the customer's ID rather than the
                        // ticket's, so it links one level below the ticket.
                        if (ticket.Customer.Contact != null)
                            ticket.Customer.Contact.CustomerID = ticket.Customer.ID;
                    }

                    // InsertWithChildren writes the ticket. The calls below then write children
                    // again through their own services, passing the ticket ID.
                    await InsertWithChildren(ticket);

                    // Paid details are keyed by the payment's ID. The ?. chain treats a null
                    // payment or a null list as empty, so nothing is saved unless at least one
                    // detail exists.
                    if (ticket.Payment?.PaidDetails?.Count > 0)
                    {
                        ticket.Payment.PaidDetails.ForEach(x => x.PaymentID = ticket.Payment.ID);
                        await DataManager.Instance.PaidDetailService.Save(ticket.Payment.PaidDetails);
                    }
                    // Contact, payment, discount and priority are written with Update. Customer,
                    // items, material items, attachments and job site are written with Save.
                    if (ticket.Contact != null)
                        await DataManager.Instance.ContactService.Update(ticket.Contact, ticket.ID);

                    if (ticket.Payment != null)
                        await DataManager.Instance.PaymentService.Update(ticket.Payment, ticket.ID);

                    if (ticket.Discount != null)
                        await DataManager.Instance.TicketDiscountService.Update(ticket.Discount, ticket.ID);

                    if (ticket.Priority != null)
                        await DataManager.Instance.PriorityService.Update(ticket.Priority, ticket.ID);

                    if (ticket.Customer != null)
                        await DataManager.Instance.CustomerService.Save(ticket.Customer, ticket.ID);

                    // Collections are saved only when they hold at least one entry, so null and
                    // empty lists are skipped.
                    if (ticket.Items?.Count > 0)
                        await DataManager.Instance.TicketItemService.Save(ticket.Items, ticket.ID);

                    if (ticket.MaterialItems?.Count > 0)
                        await DataManager.Instance.TicketMaterialItemService.Save(ticket.MaterialItems, ticket.ID);

                    if (ticket.Attachments?.Count > 0)
                        await DataManager.Instance.TicketAttachmentsService.Save(ticket.Attachments, ticket.ID);

                    if (ticket.JobSite != null)
                        await DataManager.Instance.JobSiteService.Save(ticket.JobSite, ticket.ID);
                }
                else
                    await UpdateWorkTicket(ticket, deleteAttachments);
            }
            // Runs once, after every ticket is handled, and removes stored tickets absent from the
            // incoming list. An empty list therefore deletes every stored ticket.
            await DeleteCompletedTickets(workTickets);
        }

        /// <summary>
        /// Update work ticket
        /// </summary>
        /// <param name="workTicket"></param>
        /// <param name="deleteAttachments"></param>
        /// <returns></returns>
        public async Task UpdateWorkTicket(WorkTicket workTicket, bool deleteAttachments = false)
        {
            // The stored row is reloaded and only the fields listed below are copied onto it,
            // along with the Customer reference. Any field not listed, such as DateTime, keeps its
            // stored value.
            var ticket = await Get(x => x.ID == workTicket.ID);
            if (ticket != null)
            {
                ticket.TicketNumber = workTicket.TicketNumber;
                ticket.DispatchComment = workTicket.DispatchComment;
                ticket.Issue = workTicket.Issue;
                ticket.PromisedDate = workTicket.PromisedDate;
                ticket.DispatchedStartDate = workTicket.DispatchedStartDate;
                ticket.DispatchedEndDate = workTicket.DispatchedEndDate;
                ticket.RequestedBy = workTicket.RequestedBy;
                ticket.CustomerPO = workTicket.CustomerPO;
                ticket.StatusID = workTicket.StatusID;
                ticket.SubStatusID = workTicket.SubStatusID;
                ticket.CustomerName = workTicket.CustomerName;
                ticket.Customer = workTicket.Customer;
                await Update(ticket);
            }
            // Each child present on the incoming ticket is written under the stored ticket's ID. A
            // child that is null leaves its stored counterpart as it is.
            if (workTicket.PromisedTime != null)
                await DataManager.Instance.PromisedTimeService.Update(workTicket.PromisedTime, ticket.ID);
            if (workTicket.JobSite != null)
                await DataManager.Instance.JobSiteService.Update(workTicket.JobSite, ticket.ID);
            if (workTicket.Contact != null)
                await DataManager.Instance.ContactService.Update(workTicket.Contact, ticket.ID);
            if (workTicket.Payment != null)
                await DataManager.Instance.PaymentService.Update(workTicket.Payment, ticket.ID);
            if (workTicket.Discount != null)
                await DataManager.Instance.TicketDiscountService.Update(workTicket.Discount, ticket.ID);

            if (workTicket.Priority != null)
                await DataManager.Instance.PriorityService.Update(workTicket.Priority, ticket.ID);
            // The check reads the stored row's Customer, which was set from the incoming ticket
            // just before Update, but the incoming Customer is the one saved.
            if (ticket.Customer != null)
                await DataManager.Instance.CustomerService.Save(workTicket.Customer, ticket.ID);
            // Items are replaced rather than merged: the ticket's existing item rows and their
            // children are deleted, then the incoming list is written. Because of the Count > 0
            // guard, an empty list leaves existing items untouched.
            if (workTicket.Items?.Count > 0)
            {
                await DeleteItemsBeforeUpdating(ticket.ID);
                await DataManager.Instance.TicketItemService.Update(workTicket.Items, ticket.ID);
            }
            // Material items follow the same delete-then-write replacement as items, with the same
            // rule that an empty list changes nothing.
            if (workTicket.MaterialItems?.Count > 0)
            {
                await DeleteMaterialItemsBeforeUpdating(ticket.ID);
                await DataManager.Instance.TicketMaterialItemService.Update(workTicket.MaterialItems, ticket.ID);
            }
            // Paid details are written under the incoming payment's ID, not the ticket's.
            if (workTicket.Payment?.PaidDetails?.Count > 0)
                await DataManager.Instance.PaidDetailService.Update(workTicket.Payment.PaidDetails, workTicket.Payment.ID);
            // By default attachments are added or updated alongside the stored ones. Only when
            // deleteAttachments is true are the rows found by DeleteAttachmentsBeforeUpdating
            // removed first.
            if (workTicket.Attachments?.Count > 0)
            {
                if (deleteAttachments)
                {
                    await DeleteAttachmentsBeforeUpdating(ticket.ID);
                }
                await DataManager.Instance.TicketAttachmentsService.Update(workTicket.Attachments, ticket.ID);
            }
            // This saves the stored row's JobSite, after the incoming JobSite was already written
            // through JobSiteService.Update above.
            if (ticket.JobSite != null)
                await DataManager.Instance.JobSiteService.Save(ticket.JobSite, ticket.ID);
        }

        /// <summary>
        /// Update Work Ticket By Entity
        /// </summary>
        /// <param name="workTicket"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task UpdateWorkTicketByEntity(WorkTicket workTicket, WorkOrderSubEntity entity)
        {
            var ticket = await Get(x => x.ID == workTicket.ID);
            if (ticket != null)
            {
                ticket.Issue = workTicket.Issue;
                await Update(ticket);
            }
            if (workTicket.Payment != null && entity == WorkOrderSubEntity.PayAndComplete)
                await DataManager.Instance.PaymentService.Update(workTicket.Payment, ticket.ID);
            if (workTicket.Discount != null && entity == WorkOrderSubEntity.PayAndComplete)
                await DataManager.Instance.TicketDiscountService.Update(workTicket.Discount, ticket.ID);
            // The guard here is only a null check, so a non-null empty list still deletes the
            // ticket's items and writes nothing, which clears them. UpdateWorkTicket instead
            // requires Count > 0.
            if (workTicket.Items != null && entity == WorkOrderSubEntity.Labor)
            {
                await DeleteItemsBeforeUpdating(ticket.ID);
                await DataManager.Instance.TicketItemService.Update(workTicket.Items, ticket.ID);
            }
            // As with items, a non-null empty material list clears the ticket's material rows when
            // entity is MaterialReqired.
            if (workTicket.MaterialItems != null && entity == WorkOrderSubEntity.MaterialReqired)
            {
                await DeleteMaterialItemsBeforeUpdating(ticket.ID);
                await DataManager.Instance.TicketMaterialItemService.Update(workTicket.MaterialItems, ticket.ID);
            }
            if (workTicket.Payment?.PaidDetails?.Count > 0 && entity == WorkOrderSubEntity.PayAndComplete)
                await DataManager.Instance.PaidDetailService.Update(workTicket.Payment.PaidDetails, workTicket.Payment.ID);
            // Attachments are never deleted first on this path; they are only written.
            if (workTicket.Attachments?.Count > 0)
                await DataManager.Instance.TicketAttachmentsService.Update(workTicket.Attachments, ticket.ID);
            if (workTicket.JobSite != null)
                await DataManager.Instance.JobSiteService.Update(workTicket.JobSite, ticket.ID);
        }

        /// <summary>
        /// Writes the stored ticket back unchanged, then rewrites payment, discount, items and paid
        /// details only when entity is Total. Any other entity value leaves every child as it was.
        /// </summary>
        public async Task UpdateWorkOrderTotal(WorkTicket workTicket, WorkOrderSubEntity entity)
        {
            var ticket = await Get(x => x.ID == workTicket.ID);
            if (ticket != null)
            {
                await Update(ticket);
            }
            if (workTicket.Payment != null && entity == WorkOrderSubEntity.Total)
                await DataManager.Instance.PaymentService.Update(workTicket.Payment, ticket.ID);
            if (workTicket.Discount != null && entity == WorkOrderSubEntity.Total)
                await DataManager.Instance.TicketDiscountService.Update(workTicket.Discount, ticket.ID);
            // A non-null but empty Items list still deletes the ticket's items here, so a Total
            // update can clear them.
            if (workTicket.Items != null && entity == WorkOrderSubEntity.Total)
            {
                await DeleteItemsBeforeUpdating(ticket.ID);
                await DataManager.Instance.TicketItemService.Update(workTicket.Items, ticket.ID);
            }
            if (workTicket.Payment?.PaidDetails?.Count > 0 && entity == WorkOrderSubEntity.Total)
                await DataManager.Instance.PaidDetailService.Update(workTicket.Payment.PaidDetails, workTicket.Payment.ID);

        }

        /// <summary>
        /// Delete items before updating 
        /// </summary>
        /// <param name="ticketID"></param>
        /// <returns></returns>
        private async Task DeleteItemsBeforeUpdating(Guid ticketID)
        {
            // Loads every TicketItem row and filters by ticket ID in memory, so the cost grows
            // with the whole table. A null result from Get gives a null list, and nothing is
            // deleted.
            var ticketItems = (await DataManager.Instance.TicketItemService.Get())
               ?.Where(x => x.TicketID == ticketID).ToList();

            // Deleting with children also removes rows hanging off each item, not just the item
            // rows.
            if (ticketItems?.Count > 0)
                await DataManager.Instance.TicketItemService.DeleteAllWithChildren(ticketItems);
        }

        /// <summary>
        /// Delete material items before updating
        /// </summary>
        /// <param name="ticketID"></param>
        /// <returns></returns>
        private async Task DeleteMaterialItemsBeforeUpdating(Guid ticketID)
        {
            // Uses the same load-all-then-filter approach as DeleteItemsBeforeUpdating, on the
            // material item table.
            var ticketMaterialItems = (await DataManager.Instance.TicketMaterialItemService.Get())
             ?.Where(x => x.TicketID == ticketID).ToList();

            if (ticketMaterialItems?.Count() > 0)
                await DataManager.Instance.TicketMaterialItemService.DeleteAllWithChildren(ticketMaterialItems);
        }

        /// <summary>
        /// Delete attachment before updating
        /// </summary>
        /// <param name="ticketID"></param>
        /// <returns></returns>
        private async Task DeleteAttachmentsBeforeUpdating(Guid ticketID)
        {
            // Attachments are matched on WorkTicketID rather than TicketID. The rows come from
            // WorkOrderAttachmentService.
            var ticketAttachments = (await DataManager.Instance.WorkOrderAttachmentService.Get())
                 ?.Where(x => x.WorkTicketID == ticketID).ToList();
            if (ticketAttachments?.Count() > 0)
            {
                await DataManager.Instance.WorkOrderAttachmentService.DeleteAllWithChildren(ticketAttachments);
            }
        }

        /// <summary>
        /// Local tickets that are no longer in the received list are deleted with their children.
        /// </summary>
        /// <param name="workTickets"></param>
        /// <returns></returns>
        private async Task DeleteCompletedTickets(List<WorkTicket> workTickets)
        {
            // Matching is by TicketNumber, not ID. A stored ticket survives if any incoming ticket
            // has the same number, even when the IDs differ.
            var localWorkTickets = await Get();
            var ticketNumbers = workTickets.Select(x => x.TicketNumber).ToArray();
            // The filtered set is copied with ToList before the loop, so the rows are fixed before
            // any delete runs.
            foreach (var ticket in localWorkTickets.Where(x => !ticketNumbers.Contains(x.TicketNumber)).ToList())
                await DeleteWorkTicketWithChildren(ticket.ID);
        }

        /// <summary>
        /// Delete Work Ticket with children
        /// </summary>
        /// <param name="ticketID"></param>
        /// <returns></returns>
        public async Task DeleteWorkTicketWithChildren(Guid ticketID)
        {
            // Items, material items and attachments for the ticket are gathered first and deleted
            // collection by collection. The ticket itself is deleted last through GetWithChildren
            // and DeleteWithChildren. An unknown ID finds nothing, so nothing is deleted.
            var ticketItems = await DataManager.Instance.TicketItemService.GetAllWithChildren(x => x.TicketID == ticketID);
            var ticketMaterialItems = await DataManager.Instance.TicketMaterialItemService.GetAllWithChildren(x => x.TicketID == ticketID);
            var ticketAttachments = await DataManager.Instance.TicketAttachmentsService.GetAllWithChildren(x => x.WorkTicketID == ticketID);
            if (ticketItems?.Count > 0)
                await DataManager.Instance.TicketItemService.DeleteAllWithChildren(ticketItems);
            if (ticketMaterialItems?.Count > 0)
                await DataManager.Instance.TicketMaterialItemService.DeleteAllWithChildren(ticketMaterialItems);
            if (ticketAttachments?.Count > 0)
                await DataManager.Instance.TicketAttachmentsService.DeleteAllWithChildren(ticketAttachments);

            var workTicket = await DataManager.Instance.WorkTicketService.GetWithChildren(ticketID);
            if (workTicket != null)
            {
                await DataManager.Instance.WorkTicketService.DeleteWithChildren(workTicket);
            }
        }

        /// <summary>
        /// Create Work Ticket Price item view
        /// </summary>
        /// <returns></returns>
        public async Task CreateWorkTicketPriceItemView()
        {
            // The view has one row per ticket item joined to its status and its price book flags,
            // built as a union of three branches. Material items get ItemType 1 and take their
            // image from Item. Service items get 3 and take their image from ServiceItem. Labor
            // items get 2 and have empty image paths. The UOM columns are NULL in every branch so
            // the three column lists line up. The inner joins drop any item whose status or price
            // book entry is missing, or whose price book entry links to none of the three kinds.
            // Work status is a left join, so a missing work status only yields nulls. UNION ALL
            // keeps duplicates, so a price book entry linked to two material items yields two
            // rows.
            await db.ExecuteAsync(
                    @"
                    CREATE VIEW IF NOT EXISTS V_WorkTicketPriceItem
                    AS
                    SELECT TI.ID, TI.TicketID, TI.LineCounter, TI.Description, TI.Price, TI.Quantity, TI.TotalPrice, TI.Note, 
                    TI.StatusID, S.Name AS StatusName, S.Code AS StatusCode, TI.WorkStatusID, WS.Name AS WorkStatusName, 
                    WS.Code AS WorkStatusCode, 1 AS ItemType, TI.PriceBookItemId, I.ImagePath, I.OriginalImageFilePath, I.ID AS ItemID, I.ItemNumber,
                    PBI.IsPriceEditAllowed, PBI.IsDescriptionEditAllowed, PBI.IsDiscountExcluded, PBI.IsTaxable, NULL AS IssueUOMID,
                    NULL AS IssueUOMName, NULL IssueUOMCode
                    FROM TicketItem TI 
                    INNER JOIN FS_CodeTypeSystem S ON S.ID = TI.StatusID                    
                    INNER JOIN PricebookItem PBI ON PBI.ID = TI.PriceBookItemId
                    INNER JOIN MaterialItem MI ON MI.PriceBookItemId = PBI.ID
                    INNER JOIN Item I ON I.ID = MI.ItemId 
					LEFT OUTER JOIN FS_CodeTypeSystem WS ON WS.ID = TI.WorkStatusID
                    UNION ALL
                    SELECT TI.ID, TI.TicketID, TI.LineCounter, TI.Description, TI.Price, TI.Quantity, TI.TotalPrice, TI.Note, 
                    TI.StatusID, S.Name AS StatusName, S.Code AS StatusCode, TI.WorkStatusID, WS.Name WorkStatusName, 
                    WS.Code AS WorkStatusCode, 3 AS ItemType, TI.PriceBookItemId, SI.ImagePath AS ImagePath, SI.OriginalImageFilePath AS OriginalImageFilePath, SI.ID as ItemID, SI.ItemNumber,
                    PBI.IsPriceEditAllowed, PBI.IsDescriptionEditAllowed, PBI.IsDiscountExcluded, PBI.IsTaxable, NULL AS IssueUOMID,
                    NULL AS IssueUOMName, NULL IssueUOMCode
                    FROM TicketItem TI 
                    INNER JOIN FS_CodeTypeSystem S ON S.ID = TI.StatusID 
                    INNER JOIN PricebookItem PBI ON PBI.ID = TI.PriceBookItemId
                    INNER JOIN ServiceItem SI ON SI.PriceBookItemId = PBI.ID
					LEFT OUTER JOIN FS_CodeTypeSystem WS ON WS.ID = TI.WorkStatusID
                    UNION ALL
                    SELECT TI.ID, TI.TicketID, TI.LineCounter, TI.Description, TI.Price, TI.Quantity, TI.TotalPrice, TI.Note, 
                    TI.StatusID, S.Name AS StatusName, S.Code AS StatusCode, TI.WorkStatusID, WS.Name WorkStatusName, 
                    WS.Code AS WorkStatusCode, 2 AS ItemType, TI.PriceBookItemId, '' AS ImagePath, '' AS OriginalImageFilePath, LI.ID as ItemID, LI.ItemNumber,
                    PBI.IsPriceEditAllowed, PBI.IsDescriptionEditAllowed, PBI.IsDiscountExcluded, PBI.IsTaxable, NULL AS IssueUOMID,
                    NULL AS IssueUOMName, NULL IssueUOMCode
                    FROM TicketItem TI 
                    INNER JOIN FS_CodeTypeSystem S ON S.ID = TI.StatusID 
                    INNER JOIN PricebookItem PBI ON PBI.ID = TI.PriceBookItemId
                    INNER JOIN LaborItem LI ON LI.PriceBookItemId = PBI.ID
                    LEFT OUTER JOIN FS_CodeTypeSystem WS ON WS.ID = TI.WorkStatusID");
        }

        /// <summary>
        /// Reads V_WorkTicketPriceItem, so CreateWorkTicketPriceItemView must have run on this
        /// database first. The ticket ID is bound through the ? placeholder.
        /// </summary>
        public async Task<List<WorkTicketItemModel>> GetWorkTicketPriceBookItemByTicketID(Guid ticketID)
        {
            return (await db.QueryAsync<WorkTicketItemModel>
                           ("SELECT * FROM  V_WorkTicketPriceItem WHERE TicketID=?", ticketID));
        }

        /// <summary>
        /// Returns the customer rows keyed directly to the ticket. Nested children are not loaded.
        /// </summary>
        public async Task<List<Customer>> GetWorkTicketCustomerByTicketID(Guid ticketID)
        {
            return (await db.QueryAsync<Customer>
                           ("SELECT * FROM  Customer WHERE TicketID=?", ticketID));
        }

        /// <summary>
        /// Returns the contact rows keyed directly to the ticket. A customer's contact, which is
        /// keyed by customer ID, is not matched here.
        /// </summary>
        public async Task<List<Contact>> GetWorkTicketContactByTicketID(Guid ticketID)
        {
            return (await db.QueryAsync<Contact>
                           ("SELECT * FROM Contact WHERE TicketID=?", ticketID));
        }

        public async Task SaveWorkTicketPriceBookItemByTicketID(Guid ticketID, List<TicketItem> ticketItems)
        {
            // Removes the ticket's existing TicketItem rows with raw SQL, then saves the new list.
            // A null or empty list leaves the ticket with no items.
            await db.QueryAsync<WorkTicketItemModel>
                          ("Delete FROM  TicketItem WHERE TicketID=?", ticketID);
            if (ticketItems?.Count > 0)
                await DataManager.Instance.TicketItemService.Save(ticketItems, ticketID);
        }

        public async Task<List<WorkOrderAttachmentLite>> GetWorkTicketAttachmentsByTicketID(Guid ticketID)
        {
            // Rows flagged IsDeleted are excluded, and only rows where it is 0 come back.
            return (await db.QueryAsync<WorkOrderAttachmentLite>
                           ("SELECT * FROM FS_WorkOrderAttachmentLite WHERE WorkTicketID=? AND IsDeleted=0", ticketID));
        }

        public async Task<List<WorkOrderAttachmentLite>> GetWorkTicketAttachmentsByAttachmentID(Guid? id)
        {
            // Looks up by attachment ID and does not filter on IsDeleted. A null id binds as SQL
            // NULL, and ID = NULL matches no row, so the list comes back empty.
            return (await db.QueryAsync<WorkOrderAttachmentLite>
                           ("SELECT * FROM FS_WorkOrderAttachmentLite WHERE ID=?", id));
        }



        /// <summary>
        /// Create Work Ticket material item view
        /// </summary>
        /// <returns></returns>
        public async Task CreateWorkTicketMaterialItemView()
        {
            // Required is rounded to a whole number in the view, for example 2.5 becomes 3 and 2.4
            // becomes 2. The parent columns come from the ticket item whose ID equals
            // ParentPriceBookItemID and stay null when there is none. This view depends on
            // V_PriceBookItem, which must be created first.
            await db.ExecuteAsync(
                    @"
                    CREATE VIEW IF NOT EXISTS V_WorkTicketMaterialItems
                    AS
                    SELECT TMI.ID, TMI.ItemNo, TMI.description, TMI.Location, TMI.LocationMnemonic, TMI.LocationID, ROUND(TMI.Required,0) AS Required, TMI.Issue, TMI.IssuedQty, TMI.note, TMI.LineCounter, 
                    TMI.InitialRequired, TMI.Returnable, TMI.ItemId, TMI.TicketID, TMI.UOMID , IUOM.Name AS UOMName, 
                    IUOM.Code AS UOMCode, TI.LineCounter AS ParentLineCounter, TI.description AS ParentDescription,
                    PPBI.ItemNumber AS ParentItemNo, PBI.IsDescriptionEditAllowed, TMI.ParentPriceBookItemID
                    FROM TicketMaterialItem TMI
                    LEFT OUTER JOIN TicketItem TI ON TI.ID = TMI.ParentPriceBookItemID
                    LEFT OUTER jOIN MaterialItem MI ON MI.Itemid = TMI.ItemId
                    LEFT OUTER JOIN V_PriceBookItem PBI ON PBI.ID = MI.PriceBookItemID
                    LEFT OUTER JOIN V_PriceBookItem PPBI ON PPBI.ID = TI.PriceBookItemId
                    LEFT OUTER JOIN FS_CodeTypeSystem IUOM ON IUOM.ID = TMI.UOMID");
        }
        /// <summary>
        /// Create price book item view
        /// </summary>
        /// <returns></returns>
        public async Task CreatePriceBookItemView()
        {
            // Pairs each price book entry with its linked material, service or labor item, adding
            // the item's ID and number. Entries with no linked item are left out. The columns take
            // their names from the first branch, so service and labor IDs appear as ItemId. UNION
            // drops rows that are identical across branches. V_WorkTicketMaterialItems joins this
            // view, so it must be created first.
            await db.ExecuteAsync(@"
                    CREATE VIEW IF NOT EXISTS V_PriceBookItem
                    AS
                    SELECT PI.*, MI.ItemId, I.ItemNumber FROM PricebookItem PI INNER JOIN MaterialItem MI ON MI.PriceBookItemId = PI.iD
                    INNER JOIN Item I ON I.ID = MI.ITemID
                    UNION
                    SELECT PI.*, SI.ID, SI.ItemNumber FROM PricebookItem PI INNER JOIN ServiceItem SI ON SI.PriceBookItemId = PI.iD
                    UNION
                    SELECT PI.*, LI.ID, LI.ItemNumber FROM PricebookItem PI INNER JOIN LaborItem LI ON LI.PriceBookItemId = PI.iD");
        }

        /// <summary>
        /// Get Work Ticket Material Item By TicketID
        /// </summary>
        /// <param name="ticketID"></param>
        /// <returns></returns>
        public async Task<Tuple<List<WorkTicketMaterialItemModel>, string, string>> GetWorkTicketMaterialItemByTicketID(Guid ticketID)
        {

            // Reads V_WorkTicketMaterialItems, so that view must exist before this call.
            var jsonMaterials = await db.QueryAsync<WorkTicketMaterialItemModel>
                           ("SELECT * FROM  V_WorkTicketMaterialItems WHERE TicketID=?", ticketID);

            // Both strings collect "ItemNo, " for each skipped row and keep the trailing
            // separator. For example, skipped items A and B give "A, B, ".
            string itemNosWithoutInventory = string.Empty;
            string itemNosWithNoInventoryLocation = string.Empty;

            var filteredJsonMaterials = new List<WorkTicketMaterialItemModel>();

            if (jsonMaterials?.Count > 0)
            {
                foreach (var material in jsonMaterials)
                {
                    // Runs one inventory query per material row, so a ticket with n materials
                    // costs n queries.
                    material.LocationStockInfo = await GetWorkTicketMaterialItemInventory(material.ItemId);
                    // Location stock is ordered by location name, so callers receive the locations
                    // sorted by name.
                    material.LocationStockInfo = material?.LocationStockInfo?.OrderBy(x => x.Name).ToList();
                    // Picks the stock entry for the material's own location. When there is none,
                    // the material goes to the without-inventory list and is left out of the
                    // returned rows.
                    var locationItem = material?.LocationStockInfo?.FirstOrDefault(x => x.LocationId == material.LocationID);
                    if (locationItem != null)
                    {
                        material.Min = locationItem.Min;
                        material.Max = locationItem.Max;
                        material.ROQ = locationItem.ROQ;
                        material.Critical = locationItem.Critical;
                        material.OpenRestockQuantity = locationItem.OpenRestockQuantity;
                        material.OpenIssueQuantity = locationItem.OpenIssueQuantity;
                        material.OpenTransferQuantityIn = locationItem.OpenTransferQuantityIn;
                        material.OpenTransferQuantityOut = locationItem.OpenTransferQuantityOut;

                        // A material is kept only if its location has bins assigned or its
                        // LocationType is exactly "Free Issue". Otherwise its item number goes to
                        // the no-location list.
                        if (locationItem.AreBinAssigned || locationItem.LocationType == "Free Issue")
                        {
                            filteredJsonMaterials.Add(material);
                        }
                        else
                        {
                            itemNosWithNoInventoryLocation += $"{ material.ItemNo }, ";
                        }
                    }
                    else
                    {
                        itemNosWithoutInventory += $"{ material.ItemNo }, ";
                    }
                }
            }

            // Material rows left out of the first list still appear by item number in one of the
            // two strings.
            return Tuple.Create(filteredJsonMaterials, itemNosWithNoInventoryLocation, itemNosWithoutInventory);
        }

        /// <summary>
        /// Get Work Ticket Material Item Inventory
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public async Task<List<LocationStock>> GetWorkTicketMaterialItemInventory(Guid? itemID)
        {
            // Each quantity is converted to issue units by dividing by IssueConversionFactor and
            // is then cast to an integer, which truncates. For example, Min 25 with factor 10
            // gives 2.5, which becomes 2. ifnull turns a NULL result into 0, including SQLite's
            // NULL for division by zero. The inner join on LocationStock drops inventory rows
            // whose location is not in that table.
            var inventories = await db.QueryAsync<InventoryModel>(
                @"SELECT I.*,CAST( ifnull((I.Critical/I.IssueConversionFactor),0) AS INT) AS Critical,
            CAST( ifnull((I.Min / I.IssueConversionFactor), 0) AS INT) AS Min,
            CAST( ifnull((I.Max / I.IssueConversionFactor), 0) AS INT) AS Max,
            CAST( ifnull((I.ROQ / I.IssueConversionFactor), 0) AS INT) AS ROQ,
            CAST( ifnull((I.OpenRestockQuantity / I.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
            CAST( ifnull((I.OpenIssueQuantity / I.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
            CAST( ifnull((I.OpenTransferQuantityIn / I.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
            CAST( ifnull((I.OpenTransferQuantityOut / I.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut, I.InventoryLocationID AS LocationID, IL.Name As LocationName, IL.LocationType, CTS.Name As IssueUOMName , CTS.Code As IssueUOMCode FROM FS_Inventory I
                                INNER JOIN LocationStock IL ON I.InventoryLocationID = IL.LocationId
                                LEFT OUTER JOIN FS_CodeTypeSystem CTS ON CTS.ID = I.IssueUOMID where ItemID = ?", itemID);

            // A null query result still returns an empty list, never null.
            List<LocationStock> LocationStockInfo = new List<LocationStock>();
            if (inventories != null)
            {
                // Builds one LocationStock per inventory row. LocationId comes from the
                // InventoryLocationID alias, and the UOM is assembled from the joined code row,
                // whose fields are null when no code matches.
                inventories.ForEach(inventory =>
                {
                    var location = new LocationStock();
                    location.LocationId = inventory.LocationID;
                    location.LocationType = inventory.LocationType;
                    location.UOM = new CodeTypeSystem { ID = inventory.IssueUOMID, Name = inventory.IssueUOMName, Code = inventory.IssueUOMCode };
                    location.Name = inventory.LocationName;
                    // QOH is computed here in C# from the raw Quantity and factor rather than in
                    // the query, so it gets neither the ifnull guard nor the integer cast.
                    location.QOH = inventory.Quantity / inventory.IssueConversionFactor;
                    location.AreBinAssigned = inventory.IsBinAssigned;
                    location.Min = inventory.Min;
                    location.Max = inventory.Max;
                    location.ROQ = inventory.ROQ;
                    location.Critical = inventory.Critical;
                    location.OpenRestockQuantity = inventory.OpenRestockQuantity;
                    location.OpenIssueQuantity = inventory.OpenIssueQuantity;
                    location.OpenTransferQuantityIn = inventory.OpenTransferQuantityIn;
                    location.OpenTransferQuantityOut = inventory.OpenTransferQuantityOut;
                    LocationStockInfo.Add(location);
                });
            }

            return LocationStockInfo;

        }
    }
}
