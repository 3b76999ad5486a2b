namespace talrerio.im.Utility
{
    /// <summary>
    /// Request wrappers in the server's XML-to-JSON form: the element key inside its plural
    /// envelope key, e.g. "Items":{"Item":[…]}, "Users":{"User":{…}}, "TransferReqs":{"TransferReq":[…]}.
    /// </summary>
    public class ItemRootRequestObject<T>
    {
        public T Item { get; set; }

        public ItemRootRequestObject(T item)
        {
            Item = item;
        }
    }

    public class UserRootRequestObject<T>
    {
        public T User { get; set; }

        public UserRootRequestObject(T user)
        {
            User = user;
        }
    }

    public class TransferReqRootRequestObject<T>
    {
        public T TransferReq { get; set; }

        public TransferReqRootRequestObject(T transferReq)
        {
            TransferReq = transferReq;
        }
    }
}
