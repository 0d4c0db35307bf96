/*
 * Plain data holder pairing display text with a string value and an integer value.
 */
using System;

namespace Wellevia.Shared
{
    public class GenericListItem
    {
        public GenericListItem()
        {
        }

        public string DisplayText { get; set; }

        public string Value { get; set; }

        public Int32 ValueInt { get; set; }
    }
}
