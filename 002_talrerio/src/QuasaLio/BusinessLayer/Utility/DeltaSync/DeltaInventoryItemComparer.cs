/*
 * Sort order for DeltaInventorySearchEntity values. It compares Max first, then RankId, then
 * RankDesc, each ascending through its own CompareTo. Only when all three tie does it fall back to
 * the ItemNumber of each entity's ComponentItem. For item numbers, the digits and letters inside
 * mixed text are compared separately, and several orders are reversed by returning negated
 * results.
 */
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuasaLio.BusinessLayer.Utility.DeltaSync
{
    public class DeltaInventoryItemComparer : IComparer<DeltaInventorySearchEntity>
    {
        /// <summary>
        /// Both arguments must be non-null, since their members are read without checks.
        /// </summary>
        public int Compare(DeltaInventorySearchEntity item1, DeltaInventorySearchEntity item2)
        {
            if (item1.Max == item2.Max)
            {
                if (item1.RankId == item2.RankId)
                {
                    if (item1.RankDesc == item2.RankDesc)
                    {
                        return compareAlphaNumerically(item1.ComponentItem, item2.ComponentItem);
                    }
                    else
                    {
                        return item1.RankDesc.CompareTo(item2.RankDesc);
                    }
                }
                else
                {
                    return item1.RankId.CompareTo(item2.RankId);
                }
            }

            // Reached only when Max differs, so the overall order is ascending by Max before any
            // other key.
            return item1.Max.CompareTo(item2.Max);
        }

        /// <summary>
        /// Equal plain item numbers return 0. Plain numbers sort after
        /// mixed ones and in descending order, e.g. 20 before 5.
        /// </summary>
        private int compareAlphaNumerically(ItemInventoryModel item1, ItemInventoryModel item2)
        {

            int item1Num;
            int item2Num;
            // TryParse allows a sign and surrounding whitespace, so " -5" counts as a plain
            // number. A null ItemNumber fails to parse, and if both fail, Regex.Replace below then
            // throws on the null.
            bool num1Parsed = Int32.TryParse(item1.ItemNumber, out item1Num);
            bool num2Parsed = Int32.TryParse(item2.ItemNumber, out item2Num);

            if (!num1Parsed && !num2Parsed)
            {
                // items aren't plain numbers

                // get numbers out of item
                var num1Str = Regex.Replace(item1.ItemNumber, "[^0-9]", "");
                // Digits are joined across the whole string, e.g. "A1B2" yields "12". An item with
                // no digits yields an empty string.
                var num2Str = Regex.Replace(item2.ItemNumber, "[^0-9]", "");

                if (num1Str.Equals(num2Str))
                {
                    // compare by alpha part
                    var alpha1Str = Regex.Replace(item1.ItemNumber, "[^A-Za-z]", "");
                    var alpha2Str = Regex.Replace(item2.ItemNumber, "[^A-Za-z]", "");
                    // Negated, so letters sort descending. For "B7" against "A7",
                    // "B".CompareTo("A") is positive, giving a negative result that puts "B7"
                    // first.
                    return -1 * alpha1Str.CompareTo(alpha2Str);
                }
                else
                {
                    // compare by number part
                    int num1;
                    // The TryParse results are ignored. An empty digit string, or more digits than
                    // Int32 holds (e.g. eleven nines), leaves the value 0.
                    Int32.TryParse(num1Str, out num1);
                    int num2;
                    Int32.TryParse(num2Str, out num2);

                    if (num1 > num2)
                    {
                        // The larger number part sorts first, e.g. "X20" before "X5".
                        return -1;
                    }
                    else if (num1 < num2)
                    {
                        return 1;
                    }
                    else
                    {
                        // equal number parts, e.g. "A07" and "B7", compare by alpha part
                        var alpha1Str = Regex.Replace(item1.ItemNumber, "[^A-Za-z]", "");
                        var alpha2Str = Regex.Replace(item2.ItemNumber, "[^A-Za-z]", "");
                        return -1 * alpha1Str.CompareTo(alpha2Str);
                    }

                }
            }
            else if (!num1Parsed)
            {
                // item1 is not a plain number
                return -1;
            }
            else if (!num2Parsed)
            {
                //item2 is not a plain number
                return 1;
            }
            else if (item1Num > item2Num)
            {
                // items are plain numbers since num1Parsed && num2Parsed
                return -1;
            }
            else if (item1Num == item2Num)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
