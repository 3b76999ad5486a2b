/*
 * Request shapes for restock and transfer requisitions. TransferReqs reads Requisition entries,
 * while PostRestockReq, PostTransferReq and CreateTransferReq share PostLines of string quantities
 * with UDFs and bins. The headers differ in which mnemonics, user name and due date they carry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace talrerio.im.Entity
{
    public class TransferReqs
    {
        /// <summary>
        /// Reuses the Requisition type that RestockReqs also reads.
        /// </summary>
        [JsonConverter(typeof(SingleOrArrayConverter<Requisition>))]
        public List<Requisition> TransferReq { get; set; }
    }
    public class PostRestockReq
    {
        public string _ReqNum { get; set; }
        public string _LocMnemonic { get; set; }
        public string _Note { get; set; }
        public string _UserName { get; set; }
        public PostLines Lines { get; set; }
        public TransferUDFs Udfs { get; set; }
    }
    public class PostLines
    {
        [JsonConverter(typeof(SingleOrArrayConverter<PostLine>))]
        public List<PostLine> Line { get; set; }
    }
    public class PostLine
    {
        /// <summary>
        /// _Qty and _OpenQty are strings, so quantities are sent exactly as the caller formatted
        /// them.
        /// </summary>
        public string _Qty { get; set; }
        public string _OpenQty { get; set; }
        public string _Id { get; set; }
        public string _LineNum { get; set; }
        public UDFs Udfs { get; set; }
        public Bins Bins { get; set; }
        /// <summary>
        /// _LineId is JSON-ignored, so it exists only on the object and never reaches the payload.
        /// </summary>
        [JsonIgnore]
        public string _LineId { get; set; }
    }
    public class PostTransferReq
    {
        public string _ReqNum { get; set; }
        public string _LocMnemonic { get; set; }
        public string _UserName { get; set; }
        public string _Note { get; set; }
        public string _SourceLocMnemonic { get; set; }
        public string _DestLocMnemonic { get; set; }
        public string _DueDate { get; set; }
        public PostLines Lines { get; set; }
        public TransferUDFs Udfs { get; set; }
    }
    public class CreateTransferReq
    {
        /// <summary>
        /// Carries no _ReqNum or _UserName, unlike PostTransferReq.
        /// </summary>
        public string _Note { get; set; }
        public string _SourceLocMnemonic { get; set; }
        public string _DestLocMnemonic { get; set; }
        public string _DueDate { get; set; }
        public PostLines Lines { get; set; }
        public TransferUDFs Udfs { get; set; }
    }
}
