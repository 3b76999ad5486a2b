/*
 * Describes an inventory item in the shapes exchanged with the service. Item is the full form with
 * nested wrappers, and ItemLite is a flatter form with plain lists. Component is one part of an
 * item and raises a change notice when its quantity is edited. Wrappers such as Aliases,
 * Components and Items each hold one list, read through SingleOrArrayConverter. The remaining
 * classes are request bodies, and members that carry JsonProperty names starting with "@" are
 * written under those keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class Item
    {
        /// <summary>
        /// Attachments is a public field, which Json.NET reads and writes by default just like the
        /// properties.
        /// </summary>
        public Attachments Attachments;

        /// <summary>
        /// Unlike Component.Id and Bin.BinID, ItemID has no JsonIgnore, so it travels in JSON next
        /// to the string key _Id.
        /// </summary>
        public Guid ItemID { get; set; }
        public string _Id { get; set; }
        public string _ItemNumber { get; set; }
        public string _CompanyMnemonic { get; set; }
        public string _sDesc { get; set; }
        public string _lDesc { get; set; }
        public string _BaseUOM { get; set; }
        /// <summary>
        /// _QOH and the four quantities after it are strings, so any sum or comparison has to parse
        /// them first, and an empty or missing value will not parse.
        /// </summary>
        public string _QOH { get; set; }
        public string _PRestockQ { get; set; }
        public string _PXferInQ { get; set; }
        public string _PIssueQ { get; set; }
        public string _PXferOutQ { get; set; }
        public string _PrefSupplier { get; set; }
        public string _ImageUrl { get; set; }
        public string _AttachmentUrl { get; set; }
        public string _AttachmentNames { get; set; }
        public UDFs UDFs { get; set; }
        public Locs Locs { get; set; }
        public Suppliers Suppliers { get; set; }
        public Aliases Aliases { get; set; }
        public Components Components { get; set; }
        public Boolean isSelected { get; set; }
        public Boolean _IsBundle { get; set; }
        public Boolean _IsReturnable { get; set; }
        public Boolean _IsRestricted { get; set; }

        /// <summary>
        /// PreferedSupplier is a Supplier object, held apart from _PrefSupplier, which is only a
        /// string. Nothing here keeps the two in step.
        /// </summary>
        public Supplier PreferedSupplier { get; set; }

        // A category row in the item list (NativeListView): its name, level and owner, and which parts show
        // (an item row shows its check box and quantity with unit).
        public string CategoryFullName { get; set; }
        /// <summary>
        /// Both flags start true and IsCategory starts false, so a new Item is an item row until
        /// code changes them.
        /// </summary>
        public bool ShowCheckBox { get; set; } = true;
        public bool ShowUOM { get; set; } = true;
        public bool IsCategory { get; set; }
        public int? CategoryLevel { get; set; }
        public CategoryOwner CategoryOwner { get; set; }
    }
    /// <summary>
    /// ItemLite keeps the item fields but holds attachments, aliases and components as plain lists
    /// instead of wrapper objects. It has no UDFs, Locs, Suppliers or ItemID.
    /// </summary>
    public class ItemLite
    {
        public string _Id { get; set; }
        public string _ItemNumber { get; set; }
        public string _CompanyMnemonic { get; set; }
        public string _sDesc { get; set; }
        public string _lDesc { get; set; }
        public string _BaseUOM { get; set; }
        public string _QOH { get; set; }
        public string _PRestockQ { get; set; }
        public string _PXferInQ { get; set; }
        public string _PIssueQ { get; set; }
        public string _PXferOutQ { get; set; }
        public string _PrefSupplier { get; set; }
        public string _ImageUrl { get; set; }
        public List<Attachment> Attachments { get; set; }
        public string _AttachmentUrl { get; set; }
        public string _AttachmentNames { get; set; }

        public List<Alias> Aliases { get; set; }
        public List<Component> Components { get; set; }
        public Boolean isSelected { get; set; }
        public Boolean _IsBundle { get; set; }
        public Boolean _IsReturnable { get; set; }
        public Boolean _IsRestricted { get; set; }
        public Supplier PreferedSupplier { get; set; }
    }

    public class Aliases
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Alias>))]
        public List<Alias> Alias { get; set; }
    }
    public class Alias
    {
        public string _Id { get; set; }
        public string _Value { get; set; }
        public string _Notes { get; set; }
        public string _Type { get; set; }
        public string _SourceType { get; set; }
        public Boolean _IsActive { get; set; }

    }
    public class Components
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Component>))]
        public List<Component> Component { get; set; }
    }

	/// <summary>
	/// Only _Qty raises PropertyChanged, so changes to any other property pass without notice.
	/// </summary>
	public class Component : System.ComponentModel.INotifyPropertyChanged
    {
		/// <summary>
		/// Id is never read from or written to JSON. It is set by code or copied by the copy
		/// constructor.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public Guid? Id { get; set; }

        public string _Id { get; set; }
        public string _ItemNumber { get; set; }
        public string _CompanyMnemonic { get; set; }
        public string _sDesc { get; set; }
        public string _IDesc { get; set; }
        public string _BaseUOM { get; set; }
        public string _ImageUrl { get; set; }
        public Boolean _IsRequired { get; set; }

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private string quantity;
		public string _Qty
		{
			get { return quantity; }
			set {
				// The value is stored before the notice goes out, so a handler that reads _Qty
				// sees the new value. No equality check is made, so assigning the same quantity
				// again still notifies.
				quantity = value;
				NotifyPropertyChanged();
			}
		}
        public UDFs _Udfs { get; set; }
        public Locs _Locs { get; set; }
        public Suppliers _Suppliers { get; set; }
        public Classifications _Classifications { get; set; }
        public Aliases _Aliases { get; set; }
        public Components _Components { get; set; }

        public string _IssueUOM { get; set; }

        /// <summary>
        /// Excluded from JSON, so it only ever gets a value in code.
        /// </summary>
        [JsonIgnore]
        public Boolean IsRecentTxType { get; set; }

         /// <summary>
         /// CallerMemberName fills in the caller's name, so a call from the _Qty setter reports
         /// "_Qty". The null test avoids raising an event that has no subscribers.
         /// </summary>
         private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Declaring any constructor removes the implicit one, so this keeps plain new Component()
        /// available next to the copy constructor.
        /// </summary>
        public Component()
        {
        }

        // Automation
        public int AutomationIndex { get; set; }
        
        // Copy COnstructor
		public Component(Component component)
        {
			// A null source leaves every member at its default. Nested objects such as _Udfs and
			// _Locs are shared with the source, not duplicated. _ItemNumber, _CompanyMnemonic,
			// AutomationIndex and IsRecentTxType are not copied. Setting _Qty here fires no
			// handler, because the new object has no subscribers yet.
			if (component != null) {
				Id = component.Id;
                _Id = component._Id;
                _sDesc = component._sDesc;
                _IDesc = component._IDesc;
                _BaseUOM = component._BaseUOM;
                _IssueUOM = component._IssueUOM;
                _ImageUrl = component._ImageUrl;
                _IsRequired = component._IsRequired;
                _Qty = component._Qty;
                _Udfs = component._Udfs;
                _Locs = component._Locs;
                _Suppliers = component._Suppliers;
                _Classifications = component._Classifications;
                _Aliases = component._Aliases;
                _Components = component._Components;
            }
        }
    }

    /// <summary>
    /// Has no members, so it carries nothing beyond whether it is present.
    /// </summary>
    public class Classifications
    {
    }
    public class Items
    {
        [Newtonsoft.Json.JsonConverterAttribute(typeof(SingleOrArrayConverter<Item>))]
        public List<Item> Item { get; set; }
    }

    /// <summary>
    /// General class for making requests with parameters as Id and CompanyMnemonic
    /// </summary>
    public class RequestItem
    {
        /// <summary>
        /// The "@" names are the JSON keys actually written, not Id and CompanyMnemonic.
        /// </summary>
        [JsonProperty(PropertyName = "@Id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "@CompanyMnemonic")]
        public string CompanyMnemonic { get; set; }
    }

    /// <summary>
    /// Class for Searching Items with ID and Description as Parameters
    /// </summary>
    public class SearchItem
    {
        [JsonProperty(PropertyName = "@Id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "@sDesc")]
        public string sDesc { get; set; }
    }
    /// <summary>
    /// Class for Getting Details of the Item based on Item Id
    /// </summary>
    public class SearchItemsDetail
    {
        /// <summary>
        /// These members have no JsonProperty, so under default naming their keys are the member
        /// names _iId and _iGetBinInfo.
        /// </summary>
        public String _iId { get; set; }
        public Boolean _iGetBinInfo { get; set; }
    }

    /// <summary>
    /// To Search user based on following UserName,FirstName,LastName,LoginId as parameters
    /// </summary>
    public class SearchUser
    {
        [JsonProperty(PropertyName = "@UserName")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "@Email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "@FN")]
        public string FN { get; set; }
        [JsonProperty(PropertyName = "@LN")]
        public string LN { get; set; }
    }

    /// <summary>
    /// Used for getting the details of catalog item.
    /// </summary>
    public class CatlogRequestItem
    {
        [JsonProperty(PropertyName = "@Id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "@CompanyMnemonic")]
        public string CompanyMnemonic { get; set; }
        [JsonProperty(PropertyName = "@GetBinInfo")]
        public Boolean GetBinInfo { get; set; }
    }

    /// <summary>
    /// Used for DeltaSync Transaction sequential and concorent fetch.
    /// </summary>
    public class DeltaFetchRequest
    {
        /// <summary>
        /// Only some members carry JsonProperty, and those names equal the member names, so under
        /// default naming every key here is the member name.
        /// </summary>
        [JsonProperty(PropertyName = "companyId")]
        public Guid companyId { get; set; }
        [JsonProperty(PropertyName = "lastSyncDateTime")]
        public DateTime lastSyncDateTime { get; set; }
        [JsonProperty(PropertyName = "pageSize")]
        public int pageSize { get; set; }
        [JsonProperty(PropertyName = "pageNumber")]
        public int pageNumber { get; set; }

        public Boolean hierarchical { get; set; }
        public String RequestType { get; set; }
        public String typeCodes { get; set; }
        public Guid userId { get; set; }
        public String invLocIds { get; set; }
        [JsonProperty(PropertyName = "statuses")]
        public String statuses { get; set; }
        [JsonProperty(PropertyName = "transferType")]
        public String transferType { get; set; }
        [JsonProperty(PropertyName = "itemId")]
        public String itemId { get; set; }
    }

    /// <summary>
    /// Used for retreiving Item detail.
    /// </summary>
    public class ItemInfoRequestItem
    {
        [JsonProperty(PropertyName = "@Id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "@GetBinInfo")]
        public Boolean GetBinInfo { get; set; }
    }

    public class PostNotificationItem
    {
        public string _Name { get; set; }
        public string _OwnerCompany { get; set; }
    }
}
