/*
 * Plain data holder of name, mnemonic, count, status, total and value strings, with extra name and
 * mnemonic pairs for SL and DL.
 */
namespace QuasaLio.BusinessLayer.Entity
{
    public class EntityCountInfo
    {
        public string Name { get; set; }

        public string Mnemonic { get; set; }

        public string Count { get; set; }

        public string Status { get; set; }

        public string Total { get; set; }

        public string SL_Name { get; set; }

        public string SL_Mnemonic { get; set; }

        public string DL_Name { get; set; }

        public string DL_Mnemonic { get; set; }

        public string Value { get; set; }
    }
}
