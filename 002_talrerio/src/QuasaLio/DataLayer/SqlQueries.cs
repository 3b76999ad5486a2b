/*
 * Holds the SQLite query text for a local store of items, inventory, requisitions, kits and setup
 * data, as public static strings. Values go in through {0}, {1} and {2} composite-format
 * placeholders, and the item queries also carry an @BundleCondition token that has to be replaced
 * as text. Most quantity columns are divided by a conversion factor and truncated to an integer,
 * giving 0 when the factor or the joined row is missing. Two CREATE VIEW statements define
 * V_GetAllInventoryItems and V_GetAllCatalog, and the item and catalog queries read from them, so
 * those views must exist before the queries run.
 */
using System;

namespace QuasaLio.DataLayer
{
    public static class SqlQueries
    {
        #region RestockRequisition
        /// <summary>
        /// Returns the stored issue conversion factor for each item at one inventory location. {0}
        /// sits inside quotes, but {1} sits bare inside IN(...), so it must already be a
        /// comma-separated list of quoted item IDs, for example 'a','b'.
        /// </summary>
        public static string GetInventoryConversionFactor = @"SELECT ID, ItemID, InventoryLocationID, IssueConversionFactor
                                                            FROM Inventory
                                                            WHERE InventoryLocationID = '{0}'
                                                            AND ItemID IN({1})";

        /// <summary>
        /// Gives the same columns as GetInventoryConversionFactor, but it matches the location by
        /// Mnemonic and the items by ItemNumber through the joins, so callers can pass codes
        /// instead of IDs. {1} again needs quoted, comma-separated values.
        /// </summary>
        public static string GetInvConversionFactorByItemNumber = @"SELECT INV.ID, INV.ItemID, INV.InventoryLocationID, INV.IssueConversionFactor
                                                                FROM Inventory INV INNER JOIN ComponentItem I ON INV.ItemID = I.ID
                                                                INNER JOIN Location L ON L.ID = INV.InventoryLocationID
                                                                WHERE L.Mnemonic = '{0}'
                                                                AND I.ItemNumber IN ({1})";
        #endregion

        #region Restock Requisition
        /// <summary>
        /// Returns InProgress or Released restock requisition headers for destination location {0}.
        /// The inner join to the lines yields one row per line, and DISTINCT folds those rows back
        /// to one per requisition, so a requisition with no lines never appears. R.IsDeleted=0 sits
        /// in the Company join condition, so it only decides whether the supplier columns are
        /// filled. DueDate is divided by 10000000 and reduced by 62135596800 before datetime reads
        /// it as Unix seconds: a stored 621355968000000000 becomes 0, which is 1970-01-01 00:00:00.
        /// </summary>
        public static string GetRestockRequisition = @"SELECT DISTINCT R.ID, R.RequisitionNo as RequisitionNum,L.Name AS DestLocName, 
                                                    L.Mnemonic AS DestLocMnemonic,Notes as Note,CO.Mnemonic AS SupplierMnemonic,
                                                    CO.Name as SupplierName,datetime([DueDate]/10000000 - 62135596800, 'unixepoch') as DueDate,
                                                    CTS.Code as CurrentState, L.ID AS DestLocId
                                                    FROM [RestockRequisition] R
                                                    INNER JOIN RestockRequisitionLine RLine ON R.ID = RLine.RestockRequisitionID
                                                    LEFT OUTER JOIN Company CO ON CO.ID = R.SupplierCompanyID AND R.IsDeleted=0 AND CO.IsDeleted=0
                                                    LEFT OUTER JOIN Location L ON L.ID = R.DestinationInventoryLocationID AND L.IsDeleted=0
                                                    LEFT OUTER JOIN  CodeTypeSystem CTS ON R.StatusID=CTS.ID
                                                    WHERE R.DestinationInventoryLocationID='{0}' AND R.DeleteDate IS NULL and CTS.Code IN ('InProgress','Released')";

        /// <summary>
        /// Returns the lines of restock requisition {0}. A supplier row joins only when it matches
        /// both the line's ItemSupplierID and the header's supplier company; otherwise S is NULL,
        /// the divisions yield NULL, ifnull turns them into 0, and _UOM is NULL. Example:
        /// OpenReceiveQuantity 25 with a factor of 10 gives 2, either through integer division or
        /// through the CAST truncating 2.5. SQLite returns NULL when dividing by zero, so a factor
        /// of 0 also gives 0. _OpenQty repeats the _OpenReceiveQty expression.
        /// </summary>
        public static string GetRestockRequisitionLines = @"SELECT R.ID as _ID,
                                                    CAST(ifnull((R.OpenReceiveQuantity/S.PurchaseConversionFactor),0) AS INT)  as _OpenReceiveQty,
                                                    CAST(ifnull((R.OpenTransferQuantity/S.PurchaseConversionFactor),0)  AS INT) as _OpenTransferQty,
                                                    CAST(ifnull((R.QuantityRequested/S.PurchaseConversionFactor),0) AS INT) as _ReqQty,
                                                    CAST(ifnull((R.OpenReceiveQuantity/S.PurchaseConversionFactor),0) AS INT)  as _OpenQty,
                                                    R.UnitPrice as _UnitPrice, R.LineNum as _LineNum,
                                                    C.ID as _BuyerItemId, C.ItemNumber as _BuyerItemNumber, C.ShortDescription as _BuyerItemDescr,
                                                    CTS.Code as _UOM
                                                    FROM [RestockRequisitionLine] R 
                                                    INNER JOIN RestockRequisition RR ON RR.ID = R.RestockRequisitionID
                                                    LEFT OUTER JOIN ComponentItem C ON C.ID = R.ItemID
                                                    LEFT OUTER JOIN Supplier S ON S.ID = R.ItemSupplierID AND S.SupplierCompanyID = RR.SupplierCompanyID
                                                    LEFT OUTER JOIN  CodeTypeSystem CTS ON S.PurchaseUOMID=CTS.ID
                                                    WHERE R.RestockRequisitionID='{0}' AND R.DeleteDate IS NULL";
        #endregion

        #region Transfer Requisition
        /// <summary>
        /// Returns the lines of transfer requisition {0}, with quantities converted by the
        /// IssueConversionFactor of the item's inventory row. The test on I.InventoryLocationID =
        /// {1} is in WHERE, not in the join, so a line whose item has no inventory row at location
        /// {1} is dropped entirely instead of coming back with zero quantities.
        /// </summary>
        public static string GetTransferRequisitionLines = @"SELECT T.ID as _ID ,
                                                            CAST(ifnull((T.OpenReceiveQuantity/I.IssueConversionFactor),0) AS INT)  as _OpenReceiveQty,
                                                            CAST(ifnull((T.OpenTransferQuantity/I.IssueConversionFactor),0)  AS INT) as _OpenTransferQty,
                                                            CAST(ifnull((T.QuantityRequested/I.IssueConversionFactor),0) AS INT) as _ReqQty,
                                                            CAST(ifnull((T.OpenReceiveQuantity/I.IssueConversionFactor),0) AS INT)  as _OpenQty,
                                                            T.LineNum as _LineNum,
                                                            C.ID as _BuyerItemId, C.ItemNumber as _BuyerItemNumber, C.ShortDescription as _BuyerItemDescr,
                                                            CTS.Code as _UOM
                                                            FROM [TransferRequisitionLine] T
                                                            LEFT OUTER JOIN ComponentItem C ON C.ID = T.ItemID
                                                            LEFT OUTER JOIN Inventory I ON I.ItemID = C.ID
                                                            LEFT OUTER JOIN  CodeTypeSystem CTS ON I.IssueUOMID = CTS.ID
                                                            WHERE T.TransferRequisitionID='{0}'  and I.InventoryLocationID ='{1}' AND T.DeleteDate IS NULL";

        /// <summary>
        /// Uses the same column aliases as GetRestockRequisition, with empty-string supplier
        /// columns, so both queries return rows of the same shape. It keeps only InProgress
        /// transfers to destination {0}. Because the L.IsDeleted and L.Restricted tests are in
        /// WHERE, a transfer whose destination location row is missing returns nothing.
        /// </summary>
        public static string GetTransferRequisitionForReceive = @"SELECT DISTINCT T.ID, T.RequisitionNo as RequisitionNum,L.Name AS DestLocName, 
                                                            L.Mnemonic AS DestLocMnemonic,Notes as Note,'' AS SupplierMnemonic,
                                                            '' as SupplierName,datetime([DueDate]/10000000 - 62135596800, 'unixepoch') as DueDate,CTS.Code as CurrentState,
                                                            L.ID AS DestLocId
                                                            FROM [TransferRequistion] T
                                                            INNER JOIN TransferRequisitionLine TLine ON T.ID = TLine.TransferRequisitionID
                                                            LEFT OUTER JOIN Location L ON L.ID = T.DestinationInventoryLocationID
                                                            LEFT OUTER JOIN  CodeTypeSystem CTS ON T.StatusID=CTS.ID
                                                            Where T.IsDeleted =0 and L.IsDeleted =0 and L.Restricted =0 and CTS.Code ='InProgress' and T.DestinationInventoryLocationID='{0}'";

        /// <summary>
        /// Returns InProgress or Released transfers leaving source location {0}. Location is joined
        /// twice: L supplies the source columns and LDest the destination columns. The source must
        /// be undeleted and unrestricted, and the destination must be undeleted.
        /// </summary>
        public static string GetOutboundRequisition = @"SELECT DISTINCT T.ID, T.RequisitionNo as RequisitionNum,L.Name AS SourceLocName, 
                                                            L.Mnemonic AS LocMnemonic,LDest.Name AS DestLocName, 
                                                            LDest.Mnemonic AS DestLocMnemonic,Notes as Note,'' AS SupplierMnemonic,
                                                            '' as SupplierName,datetime([DueDate]/10000000 - 62135596800, 'unixepoch') as DueDate,CTS.Code as CurrentState,
                                                            LDest.ID AS DestLocId, L.ID AS SourceLocId
                                                            FROM [TransferRequistion] T
                                                            INNER JOIN TransferRequisitionLine TLine ON T.ID = TLine.TransferRequisitionID
                                                            LEFT OUTER JOIN Location L ON L.ID = T.SourceInventoryLocationID
                                                            LEFT OUTER JOIN Location LDest ON LDest.ID = T.DestinationInventoryLocationID
                                                            LEFT OUTER JOIN  CodeTypeSystem CTS ON T.StatusID=CTS.ID
                                                            Where T.IsDeleted =0 and L.IsDeleted =0 and L.Restricted =0 and LDest.IsDeleted =0 and CTS.Code IN ('InProgress','Released') and T.SourceInventoryLocationID='{0}'";
        #endregion

        #region Supplier Info
        /// <summary>
        /// Returns one row per supplier record of item number {0}. When the item has no supplier at
        /// all, the left join leaves S NULL, S.DeleteDate IS NULL still holds, and one row comes
        /// back with NULL supplier columns. IsBundle and SupplierItemName are constants.
        /// </summary>
        public static string GetSupplierInfo = @"SELECT C.ItemNumber AS ItemNumber, ShortDescription, LongDescription, ImagePath, 0 AS IsBundle, 
                                                            baseCType.Code AS BaseUOM, RestrictedIssue AS IsRestricted, Returnable AS IsReturnable, CO.Name AS SupplierName, purchaseCType.Code AS PurchaseUOM, S.IsPreferredSupplier AS PreferSupplier, 
                                                            S.PurchaseMinimum AS PurchaseMinimum, S.PurchaseMultiple AS PurchaseMultiple, S.PurchasePrice AS PurchasePrice, currencyCType.Code AS currency, '' AS SupplierItemName
                                                            FROM ComponentItem AS C
                                                            LEFT OUTER JOIN Supplier AS S ON C.ID = S.ItemID
                                                            LEFT OUTER JOIN Company AS CO ON CO.ID = S.SupplierCompanyID
                                                            LEFT OUTER JOIN CodeTypeSystem AS baseCType ON baseCType.ID = C.BaseUOMID
                                                            LEFT OUTER JOIN CodeTypeSystem AS purchaseCType ON purchaseCType.ID = S.PurchaseUOMID
                                                            LEFT OUTER JOIN CodeTypeSystem AS currencyCType ON currencyCType.ID = S.CurrencyID
                                                            Where C.ItemNumber='{0}' and S.DeleteDate IS Null";
        #endregion

        #region Item Alies
        /// <summary>
        /// The inner join means an item without aliases returns no rows. Deleted aliases are
        /// excluded, but inactive ones are still returned, with IsActive showing their state.
        /// </summary>
        public static string GetItemAliases = @"SELECT C.ItemNumber AS ItemNumber, CO.Mnemonic AS CompanyMnemonic, I.Value AS Value, I.IsActive AS IsActive
                                                            FROM ComponentItem AS C
                                                            INNER JOIN ItemAlias AS I ON I.ItemID = C.ID
                                                            LEFT OUTER JOIN Company AS CO ON CO.ID = C.CompanyID
                                                            Where C.ItemNumber='{0}' AND I.DeleteDate IS NULL";
        #endregion

        #region UDFs
        /// <summary>
        /// Returns the UDF definitions for company {0} in SequenceNumber order. CompanyMnemonic
        /// comes from the same ChildCompanyID that the filter uses.
        /// </summary>
        public static string GetAllUdfs = @"SELECT U.ID AS UdfID, U.Name, U.Description, U.IsRequired,
                                            U.DataType, U.EntityName, U.EntityCode, U.CustomFormattedInputString,
                                            CO.Mnemonic AS CompanyMnemonic
                                            FROM Udf AS U
                                            LEFT OUTER JOIN Company AS CO ON CO.ID = U.ChildCompanyID
                                            Where U.ChildCompanyID='{0}' and U.DeleteDate is null ORDER BY SequenceNumber ASC";
        #endregion

        #region Reference Data
        /// <summary>
        /// {1} appears twice, so both the reference and each of its values must belong to that
        /// department. Only active, unrestricted values of unrestricted, undeleted references are
        /// kept, and DISTINCT collapses any duplicate value rows.
        /// </summary>
        public static string GetAllReferenceValues = @"SELECT DISTINCT Ref.ID AS ReferenceID, Ref.Name AS ReferenceName,
                                                Ref.IsRequired AS Mandatory, RefValue.ReferenceValue, CO.Mnemonic AS CompanyMnemonic
                                                FROM ReferenceValues AS RefValue
                                                INNER JOIN Reference AS Ref ON Ref.ID = RefValue.ReferenceTypeID
                                                LEFT OUTER JOIN Company AS CO ON CO.ID = Ref.CompanyID
                                                Where Ref.CompanyID='{0}' AND Ref.DepartmentID= '{1}' AND RefValue.DepartmentID= '{1}' AND Ref.Restricted = 0 AND RefValue.Restricted = 0 AND RefValue.IsActive = 1 AND Ref.DeleteDate IS NULL";
        #endregion

        #region Buyer Items
        public static string BundleCondition = " AND IsBundle = 0 ";
        public static string GetAllItems = @"SELECT * from V_GetAllInventoryItems WHERE LocationID = '{0}' @BundleCondition ";

        /// <summary>
        /// Count form of GetAllItems, returned under the alias totalRecords.
        /// </summary>
        public static string GetAllItemsCount = @"SELECT COUNT(1) AS totalRecords from V_GetAllInventoryItems WHERE LocationID = '{0}' @BundleCondition ";

        /// <summary>
        /// Template only: [SEARCHCONDITION] is swapped out by Replace in the fields below and is
        /// never meant to run as written.
        /// </summary>
        public static string GetSearchItemsBase = @"SELECT * FROM V_GetAllInventoryItems WHERE LocationID = '{0}' @BundleCondition  AND [SEARCHCONDITION] ";

        public static string GetSearchItemsBaseCount = @"SELECT COUNT(*) totalRecords FROM V_GetAllInventoryItems WHERE LocationID = '{0}' @BundleCondition AND [SEARCHCONDITION] ";

        /// <summary>
        /// Static field initializers run in textual order, so GetSearchItemsBase has to stay above
        /// this line, or Replace would be called on null while the type initializes. The fields are
        /// not readonly, and later changes to the base are not carried into this copy.
        /// like(pattern, value, '\') returns 1 or 0, and the backslash escapes only the first
        /// character of term {1}. Example: term ab gives '%\ab%', which matches AB-100, an alias
        /// containing ab, or a description containing ab; SQLite LIKE ignores ASCII case.
        /// </summary>
        public static string GetAllItemsBySearch = GetSearchItemsBase.Replace("[SEARCHCONDITION]", @"(LIKE('%\{1}%', ItemNumber, '\')=1 OR ID IN (SELECT ItemID From ItemAlias A WHERE LIKE('%\{1}%', A.Value, '\')=1) OR LIKE('%\{1}%', ShortDescription, '\')=1 )");

        /// <summary>
        /// Applies the same search condition as GetAllItemsBySearch, so the count agrees with the
        /// rows that query returns.
        /// </summary>
        public static string GetAllItemsBySearchCount = GetSearchItemsBaseCount.Replace("[SEARCHCONDITION]", @"(LIKE('%\{1}%', ItemNumber, '\')=1 OR ID IN (SELECT ItemID From ItemAlias A WHERE LIKE('%\{1}%', A.Value, '\')=1) OR LIKE('%\{1}%', ShortDescription, '\')=1 )");

        /// <summary>
        /// Exact match for scanned codes: term {1} must equal the ItemNumber or one alias Value
        /// exactly. For example, 12345 does not match 123456.
        /// </summary>
        public static string GetAllItemsByScan = GetSearchItemsBase.Replace("[SEARCHCONDITION]", @"(ItemNumber = '{1}' OR ID IN (SELECT ItemID From ItemAlias WHERE Value = '{1}'))");

        public static string GetAllItemsByScanCount = GetSearchItemsBaseCount.Replace("[SEARCHCONDITION]", @"(ItemNumber = '{1}' OR ID IN (SELECT ItemID From ItemAlias WHERE Value = '{1}'))");  
        #endregion

        #region Available Item from locations
        /// <summary>
        /// Returns items stocked at location {0} that also have an inventory row at source location
        /// {1}. The quantities belong to {0}.
        /// </summary>
        public static string GetAllLocationItems = @"SELECT * from V_GetAllCatalog WHERE
        LocationID = '{0}' AND SourceLocationID = '{1}'";

        /// <summary>
        /// Unlike the other count queries, this one has no alias, so its single column is named
        /// COUNT(1).
        /// </summary>
        public static string GetAllLocationItemsCount = @"SELECT COUNT(1) from V_GetAllCatalog WHERE LocationID = '{0}' AND SourceLocationID = '{1}'";

        /// <summary>
        /// The search term is placeholder {2} here. The escape and matching rules are the same as
        /// in GetAllItemsBySearch.
        /// </summary>
        public static string GetAllLocationItemsBySearch = @"SELECT * from V_GetAllCatalog WHERE LocationID = '{0}' AND SourceLocationID = '{1}'
                AND ID IS NOT NULL
                AND (LIKE('%\{2}%', ItemNumber, '\')=1 OR ID IN (SELECT ItemID From ItemAlias A WHERE LIKE('%\{2}%', A.Value, '\')=1) OR LIKE('%\{2}%', ShortDescription, '\')=1)";

        public static string GetAllLocationItemsBySearchCount = @"SELECT COUNT(*) from V_GetAllCatalog WHERE LocationID = '{0}' AND SourceLocationID = '{1}'
                AND ID IS NOT NULL
                AND (LIKE('%\{2}%', ItemNumber, '\')=1 OR ID IN (SELECT ItemID From ItemAlias A WHERE LIKE('%\{2}%', A.Value, '\')=1) OR LIKE('%\{2}%', ShortDescription, '\')=1)";

        /// <summary>
        /// Exact-match scan on ItemNumber or alias Value, restricted to the location pair {0} and
        /// {1}.
        /// </summary>
        public static string GetAllLocationItemsByScan = @"SELECT * from V_GetAllCatalog WHERE LocationID = '{0}' AND SourceLocationID = '{1}'
                AND (ItemNumber = '{2}' OR ID IN (SELECT ItemID From ItemAlias WHERE Value = '{2}'))";

        public static string GetAllLocationItemsByScanCount = @"SELECT COUNT(*) totalRecords FROM V_GetAllCatalog WHERE LocationID = '{0}' AND SourceLocationID = '{1}'
                          AND (ItemNumber = '{2}' OR ID IN (SELECT ItemID From ItemAlias WHERE Value = '{2}'))";
        #endregion

        #region View
        /// <summary>
        /// IF NOT EXISTS makes re-running the statement harmless, but it also means edits to this
        /// text do not change a view already present in a database. The first branch gives one row
        /// per component item per inventory location, with quantities converted as in the
        /// requisition queries. The kit branch adds one row per kit stock location, with IsBundle
        /// 1, raw kitIn.Quantity and zero thresholds. UNION ALL pairs columns by position, so both
        /// column lists must keep the same count and order. Because L.IsDeleted is tested in WHERE,
        /// items with no inventory row are left out.
        /// </summary>
        public static string V_GetAllInventoryItems = @" CREATE VIEW IF NOT EXISTS V_GetAllInventoryItems
                                            AS
                                            SELECT C.ID, C.ItemNumber, C.ShortDescription, C.LongDescription, C.ImagePath, 0 AS IsBundle,
                                            CTypeBaseUOM.Code AS BaseUOM, C.Returnable, C.RestrictedIssue, CO.Mnemonic AS CompanyMnemonic, 
                                            L.ID AS LocationID, L.Name AS LocationName, L.Mnemonic AS LocationMnemonic, CTypeLocation.Code AS LocationType, I.EnableAutoReplenishment,
                                            C.BlockedFromReordering, I.IssueConversionFactor, CTypeIssue.Code AS IssueUOM, 
                                           CAST( ifnull((I.Quantity/I.IssueConversionFactor),0) AS INT) AS InventoryQOH, CTypeReplenish.Code AS ReplenishmentMethod,
                                           CAST( ifnull((I.Critical/I.IssueConversionFactor),0) AS INT) AS Critical,
                                           CAST( ifnull((I.Min / I.IssueConversionFactor), 0) AS INT) AS Min,
                                           CAST( ifnull((I.Max / I.IssueConversionFactor), 0) AS INT) AS Max,
                                           CAST( ifnull((I.ROQ / I.IssueConversionFactor), 0) AS INT) AS ROQ,
                                           CAST( ifnull((I.OpenRestockQuantity / I.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
                                           CAST( ifnull((I.OpenIssueQuantity / I.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
                                           CAST( ifnull((I.OpenTransferQuantityIn / I.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
                                           CAST( ifnull((I.OpenTransferQuantityOut / I.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut
                                            FROM ComponentItem C
                                            LEFT OUTER JOIN Inventory I ON I.ItemID = C.ID
                                            LEFT OUTER JOIN Company CO ON CO.ID = C.CompanyID
                                            LEFT OUTER JOIN Location L ON L.ID = I.InventoryLocationID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeBaseUOM ON CTypeBaseUOM.ID = C.BaseUOMID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeIssue ON CTypeIssue.ID = I.IssueUOMID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeReplenish ON CTypeReplenish.ID = I.ReplenishmentMethodID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeLocation ON CTypeLocation.ID = L.InventoryLocationTypeID
                                            WHERE L.IsDeleted = 0 and L.Restricted = 0
                                            UNION ALL
                                            SELECT K.ID, K.KitNumber AS ItemNumber, K.ShortDescription,
                                            K.LongDescription, K.ImagePath, 1 AS IsBundle, '' AS BaseUOM, K.Returnable,
                                            K.RestrictedIssue, CO.Mnemonic AS CompanyMnemonic, L.ID AS LocationID, L.Name AS LocationName, L.Mnemonic AS LocationMnemonic, CTypeLocation.Code AS LocationType,
                                            0 AS EnableAutoReplenishment, 0 AS BlockedFromReordering, '' AS IssueConversionFactor,
                                            '' AS IssueUOM, kitIn.Quantity AS InventoryQOH, '' AS ReplenishmentMethod,
                                            0 AS Critical, 0 AS Min, 0 AS Max, 0 AS ROQ, 0 AS OpenRestockQuantity,
                                            0 AS OpenIssueQuantity, 0 AS OpenTransferQuantityIn, 0 AS OpenTransferQuantityOut
                                            FROM Kit K
                                            LEFT OUTER JOIN Company CO ON CO.ID = K.CompanyID
                                            LEFT OUTER JOIN KitInventory kitIn ON kitIn.KitID = K.ID
                                            LEFT OUTER JOIN Location L ON L.ID = kitIn.InventoryLocationID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeLocation ON CTypeLocation.ID = L.InventoryLocationTypeID
                                            WHERE L.IsDeleted = 0 AND L.Restricted = 0 AND K.DeleteDate IS NULL AND kitIn.DeleteDate IS NULL";

        public static string V_GetAllCatalog = @" CREATE VIEW IF NOT EXISTS V_GetAllCatalog
                                            AS
                                            SELECT C.ID, C.ItemNumber, C.ShortDescription, C.LongDescription, C.ImagePath, 0 AS IsBundle, 
                                            cTypeBaseUOM.Code AS BaseUOM, C.Returnable, C.RestrictedIssue, CO.Mnemonic AS CompanyMnemonic, 
                                            L.ID AS LocationID, L.Name AS LocationName, L.Mnemonic AS LocationMnemonic, CTypeLocation.Code AS LocationType, I.EnableAutoReplenishment,
                                            C.BlockedFromReordering, I.IssueConversionFactor, CTypeIssue.Code AS IssueUOM, 
                                            CAST( ifnull((I.Quantity/I.IssueConversionFactor),0) AS INT) AS InventoryQOH, cTypeReplenish.Code AS ReplenishmentMethod,
                                            CAST( ifnull((I.Critical/I.IssueConversionFactor),0) AS INT) AS Critical, 
                                            CAST( ifnull((I.Min/I.IssueConversionFactor),0) AS INT) AS Min, 
                                            CAST( ifnull((I.Max/I.IssueConversionFactor),0) AS INT) AS Max,
                                            CAST( ifnull((I.ROQ/I.IssueConversionFactor),0) AS INT) AS ROQ,
                                            CAST( ifnull((I.OpenRestockQuantity/I.IssueConversionFactor),0) AS INT) AS OpenRestockQuantity,
                                            CAST( ifnull((I.OpenIssueQuantity/I.IssueConversionFactor),0) AS INT) AS OpenIssueQuantity,
                                            CAST( ifnull((I.OpenTransferQuantityIn/I.IssueConversionFactor),0) AS INT) AS OpenTransferQuantityIn, 
                                            CAST( ifnull((I.OpenTransferQuantityOut/I.IssueConversionFactor),0) AS INT) AS OpenTransferQuantityOut,
                                            SI.InventoryLocationID AS SourceLocationID
                                            FROM ComponentItem C
                                            LEFT OUTER JOIN Inventory I ON I.ItemID = C.ID
                                            LEFT OUTER JOIN Inventory SI ON SI.ItemID = C.ID
                                            LEFT OUTER JOIN Company CO ON CO.ID = C.CompanyID
                                            LEFT OUTER JOIN Location L ON L.ID = I.InventoryLocationID
                                            LEFT OUTER JOIN CodeTypeSystem cTypeBaseUOM ON cTypeBaseUOM.ID = C.BaseUOMID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeIssue ON CTypeIssue.ID = I.IssueUOMID
                                            LEFT OUTER JOIN CodeTypeSystem cTypeReplenish ON cTypeReplenish.ID = I.ReplenishmentMethodID
                                            LEFT OUTER JOIN CodeTypeSystem CTypeLocation ON CTypeLocation.ID = L.InventoryLocationTypeID
                                            WHERE L.IsDeleted = 0 AND L.Restricted = 0";
        #endregion

        #region Location
        /// <summary>
        /// {0} is not a filter: it is echoed back as a constant CompanyMnemonic column. Locations
        /// are excluded by the Name of their type, and the inner join drops locations that have no
        /// type row.
        /// </summary>
        public static string GetLocation = @"SELECT L.ID, L.Mnemonic, CTS.name AS Type, L.name, '{0}' AS CompanyMnemonic 
                                            FROM Location L 
                                            INNER JOIN CodeTypeSystem CTS ON L.InventoryLocationTypeID = CTS.ID
                                            WHERE CTS.Name NOT IN ('Safety Express','Sentry')
                                            AND L.IsDeleted = 0";
        #endregion

        #region Attachments
        /// <summary>
        /// Returns the attachments of item ID {0}. The inner join drops any attachment whose
        /// AttachmentTypeID has no CodeTypeSystem row.
        /// </summary>
        public static string GetAllItemsAttachments = @"SELECT Atch.Name, Atch.Description, Atch.AttachmentPath,
                                                        C.ItemNumber AS ItemNumber, CTS.Code AS AttachmentType
                                                        FROM ItemAttachments Atch
                                                        INNER JOIN CodeTypeSystem CTS ON CTS.ID = Atch.AttachmentTypeID
                                                        LEFT OUTER JOIN ComponentItem C ON C.ID = Atch.ItemID
                                                        WHERE ItemID = '{0}'";
        #endregion

        #region KitSync
        /// <summary>
        /// {0} is an inventory location and {1} a kit. The location test sits in the Inventory
        /// join, so _BaseUOM carries the issue unit at {0}, and it is NULL when the component is
        /// not stocked there. _Qty is the raw component quantity, with no conversion factor
        /// applied.
        /// </summary>
        public static string GetAllKitComponents = @"SELECT Kit.ItemID AS Id, C.ItemNumber AS _Id,
                                                     C.ShortDescription AS _sDesc, C.LongDescription AS _IDesc,
                                                     CTS.Code AS _BaseUOM, C.ImagePath AS _ImageUrl, Kit.Required
                                                     AS _IsRequired, CAST(ifnull((Kit.Quantity),0) AS INT) AS _Qty 
                                                     FROM KitComponent Kit
                                                     LEFT OUTER JOIN ComponentItem C ON C.ID = Kit.ItemID
                                                     LEFT OUTER JOIN Inventory I ON I.ItemID = C.ID AND I.InventoryLocationID = '{0}'
                                                     LEFT OUTER JOIN CodeTypeSystem CTS ON CTS.ID = I.IssueUOMID
                                                     WHERE KitID = '{1}'";
        #endregion
    }
}
