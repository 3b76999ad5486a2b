/*
 * Orders inventory search results for sorting: ascending by Max, then RankId, then RankDesc. Only
 * when all three tie does it fall back to the component item name, where names that parse as int
 * sort after the other names and the rest of that ordering runs from high to low.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using talrerio.im.Db_Entity;
using talrerio.im.Entity;

namespace talrerio.im.Utility
{
    public class InventoryItemComparer : IComparer<InventorySearchEntity>
    {
        public int Compare(InventorySearchEntity item1, InventorySearchEntity item2)
        {
            if (item1.Max == item2.Max)
            {
                if (item1.RankId == item2.RankId)
                {
                    if (item1.RankDesc == item2.RankDesc)
                    {
                        return compareAlphaNumerically(item1.ComponentItem, item2.ComponentItem);
                    }
                    return item1.RankDesc.CompareTo(item2.RankDesc);
                }
                return item1.RankId.CompareTo(item2.RankId);
            }
            return item1.Max.CompareTo(item2.Max);
        }

        private int compareAlphaNumerically(ComponentItemWithInventory item1, ComponentItemWithInventory item2)
        {
            int x, y;
            bool isNuemricalItem1 = int.TryParse(item1.comp_item_name, out x);
            bool isNuemricalItem2 = int.TryParse(item2.comp_item_name, out y);
            if (!isNuemricalItem1 && !isNuemricalItem2)
            {
                // Keeps only the digits, so "A12B" and "C7" become "12" and "7"; 12 is greater
                // than 7, so "A12B" sorts first.
                string string1 = Regex.Replace(item1.comp_item_name, @"[^0-9]", "");
                string string2 = Regex.Replace(item2.comp_item_name, @"[^0-9]", "");
                if (string1.Equals(string2))
                {
                    string1 = Regex.Replace(item1.comp_item_name, @"[^A-Za-z]", "");
                    string2 = Regex.Replace(item2.comp_item_name, @"[^A-Za-z]", "");
                    // The digits match, so the letters alone decide, and the negation makes this
                    // descending: "B1" sorts before "A1".
                    return -1 * string1.CompareTo(string2);
                }
                int x1, x2;
                // A name with no digits, or with too many to fit an int, leaves an empty or
                // unparsable string, so its value is 0.
                int.TryParse(string1, out x1);
                int.TryParse(string2, out x2);
                if (x1 > x2)
                {
                    return -1;
                }
                if (x1 < x2)
                {
                    return 1;
                }
                // Equal digit values fall back to the letter comparison.
                string1 = Regex.Replace(item1.comp_item_name, @"[^A-Za-z]", "");
                string2 = Regex.Replace(item2.comp_item_name, @"[^A-Za-z]", "");
                return -1 * string1.CompareTo(string2);
            }

            // Reached only when exactly one name parses, so the name that does not parse sorts
            // first.
            if (!isNuemricalItem1)
            {
                return -1;
            }
            if (!isNuemricalItem2)
            {
                return 1;
            }
            if (x == y)
            {
                return 0;
            }
            // Both names parse, so they compare as integers with the larger first: "20" before
            // "3".
            if(x > y)
            {
                return -1;
            }
            return 1;
        }
    }
}
