/*
 * Holds SQL text in SQLite syntax (ifnull, three-argument LIKE, CREATE VIEW IF NOT EXISTS) that
 * callers run against the local database. @InCondition appears as bare SQL after a condition in
 * PriceBookSelectorQuery, and '@LocationId' appears inside quotes, so both have to be written into
 * the string. {0} and {1} are composite-format slots filled by string formatting. Base queries end
 * without a filter so the short Where and AND fragments further down can be appended. Stock
 * figures are turned into issue units by dividing by IssueConversionFactor.
 */
namespace EvleLio.DatabaseService
{
    public class Queries
    {
        public static string MaterialItemsWithoutInvs = @"	
        WITH CTE_ITEM (ID, ItemNumber)
	    AS
	    (
		    SELECT DISTINCT I.ID, I.ItemNumber FROM PriceBookItem PBI INNER JOIN  ServiceItem SI ON SI.PriceBookItemID = PBI.ID
		    INNER JOIN ServiceItemMaterial SIM ON SIM.ServiceItemID = SI.ID
		    INNER JOIN MaterialItem IM ON IM.ID = SIM.MaterialItemID
		    INNER JOIN Item I ON I.ID = IM.ItemID
		    WHERE PBI.ID IN (@InCondition)
		    UNION ALL
		    SELECT I.ID, I.ItemNumber FROM PriceBookItem PBI 
		    INNER JOIN MaterialItem MI ON MI.PriceBookItemID = PBI.ID
		    INNER JOIN Item I ON I.ID = MI.ItemID
		    WHERE PBI.ID IN (@InCondition)
	    )
	    SELECT ItemNumber FROM CTE_ITEM
	    WHERE ID NOT IN (SELECT ItemID FROM FS_Inventory WHERE InventoryLocationID = @LocationId AND ItemID IN (SELECT ID FROM CTE_ITEM))";

        public static string MaterialItemsWithoutInvAtBins = @"	
        WITH CTE_ITEM (ID, ItemNumber)
        AS
        (
            SELECT DISTINCT I.ID, I.ItemNumber FROM PriceBookItem PBI INNER JOIN  ServiceItem SI ON SI.PriceBookItemID = PBI.ID
            INNER JOIN ServiceItemMaterial SIM ON SIM.ServiceItemID = SI.ID
            INNER JOIN MaterialItem IM ON IM.ID = SIM.MaterialItemID
            INNER JOIN Item I ON I.ID = IM.ItemID
            WHERE PBI.ID IN (@InCondition)
            UNION ALL
            SELECT I.ID, I.ItemNumber FROM PriceBookItem PBI 
            INNER JOIN MaterialItem MI ON MI.PriceBookItemID = PBI.ID
            INNER JOIN Item I ON I.ID = MI.ItemID
            WHERE PBI.ID IN (@InCondition)
        )
        SELECT DISTINCT ItemNumber FROM CTE_ITEM C INNER JOIN FS_Inventory I ON C.ID = I.ItemId
        WHERE I.IsBinAssigned = 0 AND I.InventoryLocationID = @LocationId";

        /// <summary>
        /// Creates V_MaterialSelector only when it is absent, so editing this text does not change
        /// a view already stored in a database. Rows come out one per material and inventory row; a
        /// material with no inventory appears once with null location columns. A missing row or a
        /// zero factor (SQLite gives NULL for division by zero) turns into 0 through ifnull. CAST
        /// AS INT drops fractions, e.g. Min 30 with factor 12.0 gives 2.5 and then 2, while
        /// Quantity is not cast.
        /// </summary>
        public static string ViewMaterialSelector = @"
            CREATE VIEW IF NOT EXISTS V_MaterialSelector
            AS 
             SELECT MI.ID,
						I.ID as ItemID,
						I.ItemNumber,
						I.ShortDescription,
						I.LongDescription,
						I.Notes AS Note,
						I.StandardCost,
						I.RestrictedIssue,
						I.Returnable,
						I.ImagePath,
						I.OriginalImageFilePath,
                        I.PreferredSuplier,
                        I.PreferredSuplierItem,
						PBI.ID AS PriceBookItemId,
						PBI.IsFrequentlyUsed,
						PBI.CategoryID,
						PBI.CategoryPath,
						PBI.IsDescriptionEditAllowed,
						INV.InventoryLocationID AS LocationID,
						INV.IsBinAssigned,
						ifnull((INV.Quantity / INV.IssueConversionFactor),0) AS Quantity,
						CAST( ifnull((INV.Critical/INV.IssueConversionFactor),0) AS INT) AS Critical,
						CAST( ifnull((INV.Min / INV.IssueConversionFactor), 0) AS INT) AS Min,
						CAST( ifnull((INV.Max / INV.IssueConversionFactor), 0) AS INT) AS Max,
						CAST( ifnull((INV.ROQ / INV.IssueConversionFactor), 0) AS INT) AS ROQ,
						CAST( ifnull((INV.OpenRestockQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
						CAST( ifnull((INV.OpenIssueQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
						CAST( ifnull((INV.OpenTransferQuantityIn / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
						CAST( ifnull((INV.OpenTransferQuantityOut / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut,
						0 as ReqQty,
						IL.mnemonic as Mnemonic,
						IL.name as LocationName,
						IL.LocationType,
						CTS.ID AS IssueUOMID,
						CTS.Name AS IssueUOMName,
						CTS.Code As IssueUOMCode
			            FROM MaterialItem MI
			            LEFT OUTER JOIN Item I ON MI.ItemID = I.ID
			            LEFT OUTER JOIN PriceBookItem PBI ON MI.PriceBookItemID = PBI.ID
		                LEFT OUTER JOIN FS_Inventory INV ON MI.ItemID = INV.ItemID
			            LEFT OUTER JOIN LocationStock IL ON INV.InventoryLocationID = IL.LocationId
			            LEFT OUTER JOIN FS_CodeTypeSystem CTS ON INV.IssueUOMID = CTS.ID";
        public static string MaterialItemsForPriceBookItems = @"       
            SELECT  MI.ID , I.ID as ItemID , I.ItemNumber, I.ShortDescription, I.LongDescription, I.Notes AS Note, I.StandardCost, I.RestrictedIssue, I.Returnable, I.ImagePath, I.OriginalImageFilePath,
            BPIS.ID AS PriceBookItemId, PBI.IsFrequentlyUsed,BPIS.CategoryID, BPIS.CategoryPath, PBI.IsDescriptionEditAllowed, INV.InventoryLocationID AS LocationID,   ifnull((INV.Quantity / INV.IssueConversionFactor),0) AS Quantity,
            INV.IsBinAssigned,
            CAST( ifnull((INV.Critical/INV.IssueConversionFactor),0) AS INT) AS Critical,
            CAST( ifnull((INV.Min / INV.IssueConversionFactor), 0) AS INT) AS Min,
            CAST( ifnull((INV.Max / INV.IssueConversionFactor), 0) AS INT) AS Max,
            CAST( ifnull((INV.ROQ / INV.IssueConversionFactor), 0) AS INT) AS ROQ,
            CAST( ifnull((INV.OpenRestockQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
            CAST( ifnull((INV.OpenIssueQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
            CAST( ifnull((INV.OpenTransferQuantityIn / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
            CAST( ifnull((INV.OpenTransferQuantityOut / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut,
            SIM.Quantity as ReqQty,
            P.Amount AS Price, CTS.ID AS IssueUOMID, CTS.Name AS IssueUOMName, CTS.Code As IssueUOMCode, IL.mnemonic as Mnemonic,  IL.name as LocationName,  IL.LocationType
            FROM ServiceItem SI 
            INNER JOIN PriceBookItem BPIS ON BPIS.ID = SI.PriceBookItemId
            INNER JOIN ServiceItemMaterial SIM ON SIM.ServiceItemID = SI.ID
            INNER JOIN MaterialItem MI ON MI.ID = SIM.MaterialItemID
            INNER JOIN PriceBookItem PBI ON PBI.ID = MI.PriceBookItemId
            INNER JOIN Item I ON I.ID = MI.ItemID
            LEFT OUTER JOIN PricebookItemPrice P ON P.PriceBookItemID = PBI.ID
            LEFT OUTER JOIN FS_Inventory INV ON INV.ItemID = I.ID
            LEFT OUTER JOIN LocationStock IL ON IL.LocationId = INV.InventoryLocationID
            LEFT OUTER JOIN FS_CodeTypeSystem CTS ON CTS.ID = INV.IssueUOMID
            LEFT OUTER JOIN ProductCategory CAT ON CAT.ID = PBI.CategoryID
            WHERE BPIS.ID IN (@InCondition)
            UNION ALL
            SELECT  MI.ID , I.ID as ItemID , I.ItemNumber, I.ShortDescription, I.LongDescription, I.Notes AS Note, I.StandardCost, I.RestrictedIssue, I.Returnable, I.ImagePath, I.OriginalImageFilePath,
            PBI.ID AS PriceBookItemId, PBI.IsFrequentlyUsed,PBI.CategoryID, PBI.CategoryPath, PBI.IsDescriptionEditAllowed, INV.InventoryLocationID AS LocationID,   ifnull((INV.Quantity / INV.IssueConversionFactor),0) AS Quantity,
            INV.IsBinAssigned,
            CAST( ifnull((INV.Critical/INV.IssueConversionFactor),0) AS INT) AS Critical,
            CAST( ifnull((INV.Min / INV.IssueConversionFactor), 0) AS INT) AS Min,
            CAST( ifnull((INV.Max / INV.IssueConversionFactor), 0) AS INT) AS Max,
            CAST( ifnull((INV.ROQ / INV.IssueConversionFactor), 0) AS INT) AS ROQ,
            CAST( ifnull((INV.OpenRestockQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
            CAST( ifnull((INV.OpenIssueQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
            CAST( ifnull((INV.OpenTransferQuantityIn / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
            CAST( ifnull((INV.OpenTransferQuantityOut / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut,
            0 as ReqQty,
            P.Amount AS Price, CTS.ID AS IssueUOMID, CTS.Name AS IssueUOMName, CTS.Code As IssueUOMCode, IL.mnemonic as Mnemonic,  IL.name as LocationName,  IL.LocationType
            FROM Item I  LEFT OUTER JOIN FS_Inventory INV ON INV.ItemID = I.ID
            LEFT OUTER JOIN LocationStock IL ON IL.LocationId = INV.InventoryLocationID
            LEFT OUTER JOIN FS_CodeTypeSystem CTS ON CTS.ID = INV.IssueUOMID
            LEFT OUTER JOIN MaterialItem MI ON MI.ItemID = I.ID 
            LEFT OUTER JOIN PriceBookItem PBI ON PBI.ID = MI.PriceBookItemID
            LEFT OUTER JOIN ProductCategory CAT ON CAT.ID = PBI.CategoryID
            LEFT OUTER JOIN PricebookItemPrice P ON P.PriceBookItemID = PBI.ID
            WHERE PBI.ID IN (@InCondition)";

        public static string PriceBookSelectorQuery = @"
            WITH TEMP_CATS (ID, Name, ImagePath, IsVisible, SortOrder, isdeleted, IsImageStored, OriginalImageFilePath, Level, ParentID) AS (SELECT
        * 
    FROM
        ProductCategory CAT 
    WHERE
        CAT.IsDeleted = 0 
        @InCondition)
    Select
    * 
    FROM
        (SELECT
            PBI.ID AS PriceBookItemID,
            PBI.IsPriceEditAllowed,
            PBI.IsDescriptionEditAllowed,
            PBI.IsDiscountExcluded,
            PBI.IsTaxable,
            PBI.IsFrequentlyUsed,
            P.Amount AS Price,
            I.ID AS ItemID,
            I.ItemNumber,
            I.ShortDescription AS Description,
            CAT.ID AS CategoryID,
            IA.Value AS ItemAliasVal,
            I.Notes,
            I.ImagePath AS ImageUrl,
            I.OriginalImageFilePath AS OriginalImageFilePath,
            NULL AS Quantity,
            ifnull((INV.Quantity / INV.IssueConversionFactor),
            0) AS QOH,
            INV.InventoryLocationID AS LocationID,
            CAT.ParentID AS ParentID,
            1 AS ItemType,
            PBI.CategoryPath AS CategoryPath,
            CTS.ID AS IssueUOMID,
            CTS.Name AS IssueUOMName,
            ifnull(CTS.Code,
            '') AS IssueUOMCode 
        FROM
            PricebookItem PBI 
        INNER JOIN
            TEMP_CATS CAT 
                ON CAT.ID = PBI.CategoryID 
        INNER JOIN
            MaterialItem MI 
                ON MI.PriceBookItemID = PBI.ID 
        INNER JOIN
            Item I 
                ON I.ID = MI.ItemID 
                AND I.IsDeleted = 0 
        Inner JOIN
            PricebookItemPrice P 
                ON P.PriceBookItemID = PBI.ID 
                AND P.IsDeleted = 0 
	 INNER JOIN 
	       PriceBucket PB 
		   ON PB.ID = P.PriceBucketID            
                 AND PB.Name = 'Standard'            
                 AND PB.IsDeleted = 0
        LEFT OUTER JOIN
            FS_Inventory INV 
                ON INV.ItemID = I.ID 
                AND INV.IsDeleted = 0 
                AND INV.InventoryLocationID = '@LocationId' 
        LEFT OUTER JOIN
            FS_CodeTypeSystem CTS 
                ON CTS.ID = INV.IssueUOMID 
        LEFT OUTER JOIN
            ItemAlias IA 
                ON IA.ItemId = I.ID 
                AND IA.IsDeleted = 0 
        UNION
        ALL SELECT
            PBI.ID AS PriceBookItemID,
            PBI.IsPriceEditAllowed,
            PBI.IsDescriptionEditAllowed,
            PBI.IsDiscountExcluded,
            PBI.IsTaxable,
            PBI.IsFrequentlyUsed,
            P.Amount AS Price,
            SI.ID AS ItemID,
            SI.ItemNumber,
            SI.Description,
            CAT.ID AS CategoryID,
            NULL AS ItemAliasVal,
            SI.Note AS Notes,
            SI.ImagePath AS ImageUrl,
            SI.OriginalImageFilePath AS OriginalImageFilePath,
            0 AS Quantity,
            0 AS QOH,
            NULL AS LocationID,
            CAT.ParentID AS ParentID,
            3 AS ItemType,
            PBI.CategoryPath AS CategoryPath,
            NULL AS IssueUOMID,
            '' AS IssueUOMName,
            '' AS IssueUOMCode 
        FROM
            PricebookItem PBI 
        INNER JOIN
            TEMP_CATS CAT 
                ON CAT.ID = PBI.CategoryID 
        INNER JOIN
            ServiceItem SI 
                ON SI.PriceBookItemID = PBI.ID 
        LEFT OUTER JOIN
            PricebookItemPrice P 
                ON P.PriceBookItemID = PBI.ID 
	    LEFT OUTER JOIN 
	       PriceBucket PB 
		   ON PB.ID = P.PriceBucketID            
                 AND PB.Name = 'Standard'            
                 AND PB.IsDeleted = 0		
        UNION
        ALL SELECT
            PBI.ID AS PriceBookItemID,
            PBI.IsPriceEditAllowed,
            PBI.IsDescriptionEditAllowed,
            PBI.IsDiscountExcluded,
            PBI.IsTaxable,
            PBI.IsFrequentlyUsed,
            P.Amount AS Price,
            LI.ID AS ItemID,
            LI.ItemNumber,
            LI.Description,
            CAT.ID AS CategoryID,
            NULL AS ItemAliasVal,
            LI.Note AS Notes,
            '' AS ImageUrl,
            '' AS OriginalImageFilePath,
            0 AS Quantity,
            0 AS QOH,
            NULL AS LocationID,
            CAT.ParentID AS ParentID,
            2 AS ItemType,
            PBI.CategoryPath AS CategoryPath,
            NULL AS IssueUOMID,
            '' AS IssueUOMName,
            '' AS IssueUOMCode 
        FROM
            PricebookItem PBI 
        INNER JOIN
            TEMP_CATS CAT 
                ON CAT.ID = PBI.CategoryID 
        INNER JOIN
            LaborItem LI 
                ON LI.PriceBookItemID = PBI.ID 
        LEFT OUTER JOIN
            PricebookItemPrice P 
                ON P.PriceBookItemID = PBI.ID
	    LEFT OUTER JOIN 
	       PriceBucket PB 
		   ON PB.ID = P.PriceBucketID            
                 AND PB.Name = 'Standard'            
                 AND PB.IsDeleted = 0
        ) ";

        public static string PriceBookSelectorViewQuery = @"
              WITH TEMP_CATS (ID, Name, ImagePath, IsVisible, SortOrder, isdeleted, IsImageStored, OriginalImageFilePath, Level, ParentID)
                    AS 
            (       
	            SELECT * FROM ProductCategory CAT
	            WHERE CAT.IsDeleted = 0
	            @InCondition
            )

            SELECT * FROM V_PricebookSelector Where LocationID = '@LocationId'";

        public static string GetInventoryForMaterialItems = @"       
            SELECT I.ID AS ItemID, INV.InventoryLocationID AS LocationID,  ifnull((INV.Quantity / INV.IssueConversionFactor),0) AS Quantity , INV.IsBinAssigned,
            L.Name as LocationName, L.LocationType,L.Mnemonic,
            CTS.ID AS IssueUOMID, CTS.Name AS IssueUOMName, CTS.Code As IssueUOMCode
            FROM Item I 
		    LEFT Outer JOIN	FS_Inventory INV ON I.ID = INV.ItemId
            LEFT OUTER JOIN LocationStock L ON L.LocationId = INV.InventoryLocationID
            LEFT OUTER JOIN FS_CodeTypeSystem CTS ON CTS.ID = INV.IssueUOMID 
            Where I.ID IN (@InCondition)";

        /// <summary>
        /// Selects the same columns as V_MaterialSelector but has no WHERE, so a caller appends one
        /// of the Where fragments below. It also joins ItemAlias, which MaterialScanSearchQuery
        /// needs and which yields one row per live alias of an item.
        /// </summary>
        public static string GetMaterialItemsBaseQuery = @"
            SELECT MI.ID,
						I.ID as ItemID,
						I.ItemNumber,
						I.ShortDescription,
						I.LongDescription,
						I.Notes AS Note,
						I.StandardCost,
						I.RestrictedIssue,
						I.Returnable,
						I.ImagePath,
						I.OriginalImageFilePath,
                        I.PreferredSuplier,
                        I.PreferredSuplierItem,
						PBI.ID AS PriceBookItemId,
						PBI.IsFrequentlyUsed,
						PBI.CategoryID,
						PBI.CategoryPath,
						PBI.IsDescriptionEditAllowed,
						INV.InventoryLocationID AS LocationID,
						INV.IsBinAssigned,
						ifnull((INV.Quantity / INV.IssueConversionFactor),0) AS Quantity,
						CAST( ifnull((INV.Critical/INV.IssueConversionFactor),0) AS INT) AS Critical,
						CAST( ifnull((INV.Min / INV.IssueConversionFactor), 0) AS INT) AS Min,
						CAST( ifnull((INV.Max / INV.IssueConversionFactor), 0) AS INT) AS Max,
						CAST( ifnull((INV.ROQ / INV.IssueConversionFactor), 0) AS INT) AS ROQ,
						CAST( ifnull((INV.OpenRestockQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenRestockQuantity,
						CAST( ifnull((INV.OpenIssueQuantity / INV.IssueConversionFactor), 0) AS INT) AS OpenIssueQuantity,
						CAST( ifnull((INV.OpenTransferQuantityIn / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityIn,
						CAST( ifnull((INV.OpenTransferQuantityOut / INV.IssueConversionFactor), 0) AS INT) AS OpenTransferQuantityOut,
						0 as ReqQty,
						IL.mnemonic as Mnemonic,
						IL.name as LocationName,
						IL.LocationType,
						CTS.ID AS IssueUOMID,
						CTS.Name AS IssueUOMName,
						CTS.Code As IssueUOMCode
			FROM MaterialItem MI
			LEFT OUTER JOIN Item I ON MI.ItemID = I.ID
			LEFT OUTER JOIN PriceBookItem PBI ON MI.PriceBookItemID = PBI.ID
		    LEFT OUTER JOIN FS_Inventory INV ON MI.ItemID = INV.ItemID
			LEFT OUTER JOIN LocationStock IL ON INV.InventoryLocationID = IL.LocationId
			LEFT OUTER JOIN FS_CodeTypeSystem CTS ON INV.IssueUOMID = CTS.ID
            LEFT OUTER JOIN ItemAlias IA ON IA.ItemId = I.ID  AND IA.IsDeleted = 0";

        /// <summary>
        /// Where clause for GetMaterialItemsBaseQuery, with {0} the location ID. Filtering on
        /// IL.LocationID drops materials without an inventory row, whose LocationStock columns are
        /// null.
        /// </summary>
        public static string GetMaterialSelectorFrequentlyUsedItems = @" Where IL.LocationID = '{0}'  AND PBI.IsFrequentlyUsed = '1'";

        public static string GetHiearichyMaterialItems = @" Where IL.LocationID = '{0}' AND PBI.CategoryID IN (@InCondition)";

        /// <summary>
        /// Starts with AND, so it goes after a Where fragment, and uses slot {1} because {0}
        /// already holds the location. SQLite's LIKE(pattern, value, escape) finds the term
        /// anywhere in the lower-cased item number or short description. The backslash escapes only
        /// the term's first character, e.g. '%x' becomes '%\%x%' and matches a literal percent sign
        /// followed by x.
        /// </summary>
        public static string MaterialSearchQuery = @" AND
            (LIKE('%\{1}%', Lower(ItemNumber), '\')=1 OR LIKE('%\{1}%',Lower(ShortDescription), '\')=1)";

        /// <summary>
        /// Exact match for scanned codes on item number or alias, with {0} the location and {1} the
        /// code. Only the columns are lower-cased, so a code containing upper-case ASCII letters
        /// never matches.
        /// </summary>
        public static string MaterialScanSearchQuery = @" Where IL.LocationID = '{0}'  AND
            (Lower(ItemNumber) = '{1}' OR Lower(IA.Value) = '{1}')";


        /// <summary>
        /// Counts rows over the same joins as GetMaterialItemsBaseQuery minus ItemAlias, so only
        /// fragments using MI, I, PBI, INV, IL or CTS fit here; one referring to IA has no table to
        /// bind to. Each inventory row of a material counts separately.
        /// </summary>
        public static string MaterialsCountBaseQuery = @"SELECT Count(*)
			FROM MaterialItem MI
			LEFT OUTER JOIN Item I ON MI.ItemID = I.ID
			LEFT OUTER JOIN PriceBookItem PBI ON MI.PriceBookItemID = PBI.ID
		    LEFT OUTER JOIN FS_Inventory INV ON MI.ItemID = INV.ItemID
			LEFT OUTER JOIN LocationStock IL ON INV.InventoryLocationID = IL.LocationId
			LEFT OUTER JOIN FS_CodeTypeSystem CTS ON INV.IssueUOMID = CTS.ID ";

        /// <summary>
        /// The Pricebook fragments use unqualified output names (IsFrequentlyUsed, ItemNumber,
        /// Description, ItemAliasVal) that exist on the wrapped select of PriceBookSelectorQuery.
        /// This one keeps only frequently used items.
        /// </summary>
        public static string PricebookSelectorFrequentlyUsedItems = @" Where IsFrequentlyUsed = '1'";

        /// <summary>
        /// Starts with AND so it follows PricebookSelectorFrequentlyUsedItems. {0} is the search
        /// term, matched anywhere in the lower-cased item number or description, with its first
        /// character escaped.
        /// </summary>
        public static string PricebookFrequentlyUsedSearch = @" AND
            (LIKE('%\{0}%', Lower(ItemNumber), '\')=1 OR LIKE('%\{0}%',Lower(Description), '\')=1)";

        /// <summary>
        /// Same match as PricebookFrequentlyUsedSearch but opening with Where, for a search over
        /// all items.
        /// </summary>
        public static string PricebookSearchQuery = @" Where
            (LIKE('%\{0}%', Lower(ItemNumber), '\')=1 OR LIKE('%\{0}%',Lower(Description), '\')=1)";

        /// <summary>
        /// Exact match on item number or alias for scanned codes; as with MaterialScanSearchQuery,
        /// only lower-case codes can match.
        /// </summary>
        public static string PricebookScanSearchQuery = @"  Where Lower(ItemNumber) = '{0}' OR Lower(ItemAliasVal) = '{0}'";

        /// <summary>
        /// Lists the equipment at the job site in {0} with category and manufacturer names. The
        /// joins are outer, so equipment lacking either keeps its row with a null name, and
        /// isdeleted is returned as IsDeleted.
        /// </summary>
        public static string GetEquipmentsModel = @"       
            SELECT e.ID, e.IsActive,e.JobSiteID  ,e.IsPreviouslyLinked, e.PriceBookID,e.ManufacturerID,e.ModelNumber,e.SerialNumber,e.CategoryID,
            e.InstallDate,e.InstalledByID,e.Size,e.Location,e.ApproximateYear,e.Note,e.isdeleted as IsDeleted ,
            e.DeleteDate, ec.Name AS EquipmentCategoryType,em.Name AS ManufacturerName
            FROM Equipment e
            LEFT OUTER JOIN EquipmentCategory ec ON e.CategoryID = ec.ID
            LEFT OUTER JOIN EquipmentManufacturers em ON e.ManufacturerID = em.ID
            WHERE e.JobSiteID='{0}'";

        public static string GetWarrantiesForEquipments = @"       
            SELECT EW.ID, EW.InstallDate , EW.EquipmentID, 
            EW.WarrantyTypeID , EW.ExpirationDate,EW.CreateDate,
            EW.ModifyDate , EW.isdeleted as IsDeleted , EW.DeleteDate 
            FROM EquipmentWarranty EW 
            Where EquipmentID IN (@InCondition)";

        public static string GetServiceAgreementsForEquipments = @"       
            SELECT EW.ID, EW.ServiceAgreementID , EW.EquipmentID, 
             EW.isdeleted as IsDeleted , EW.DeleteDate 
            FROM ServiceAgreementEquipment EW 
            Where EquipmentID IN (@InCondition)";

        /// <summary>
        /// Returns active warranty types without a DeleteDate, with the duration type's name and
        /// code from FS_CodeTypeSystem, null when DurationTypeID has no match.
        /// </summary>
        public static string GetActiveWarrantiesModel = @"
        SELECT e.ID, e.CompanyID, e.Name  , e.Description, e.DurationTypeID, e.DurationValue, e.LifetimeWarranty, e.UsedInID,
            e.Active, e.DeleteDate, ec.Name as DurationType, ec.Code as  DurationCode
            FROM WarrantyTypes e
            LEFT OUTER JOIN FS_CodeTypeSystem ec ON e.DurationTypeID = ec.ID
            WHERE e.Active = '1' and e.DeleteDate is null";

        /// <summary>
        /// Same columns as GetActiveWarrantiesModel without its filter, so inactive and deleted
        /// warranty types are included.
        /// </summary>
        public static string GetAllWarrantiesModel = @"
        SELECT e.ID, e.CompanyID, e.Name  , e.Description, e.DurationTypeID, e.DurationValue, e.LifetimeWarranty, e.UsedInID,
            e.Active, e.DeleteDate, ec.Name as DurationType, ec.Code as  DurationCode
            FROM WarrantyTypes e
            LEFT OUTER JOIN FS_CodeTypeSystem ec ON e.DurationTypeID = ec.ID";
    }
}
