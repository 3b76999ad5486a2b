/*
 * Plain data holder with ten string properties, so counts, totals and values are kept as text
 * beside name, mnemonic and status, plus SL_ and DL_ name and mnemonic pairs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace talrerio.im
{
    public class EntityCountInfo
    {
       
        public string  Name { get; set; }
        public string Mnemonic { get; set; }
        public string Count  { get; set; }
        public string Status { get; set; }
        public string Total { get; set; }
        public string SL_Name { get; set; }
        public string SL_Mnemonic { get; set; }
        public string DL_Name { get; set; }
        public string DL_Mnemonic { get; set; }
        public string Value { get; set; }

    }
}
