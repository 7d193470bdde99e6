using System;
using System.Collections.Generic;
using Obtedex.EncoreBasic.Infrastructure.DataContainers;

namespace Obtedex.EncoreBasic.Infrastructure.Utilities
{
    public static class ViewUtilities
    {
        /// <summary>
        /// One list item a member of the enum, in declaration order.
        /// </summary>
        public static IList<GenericListItem> PopulateListFromEnum(Type enumType)
        {
            IList<GenericListItem> items = new List<GenericListItem>();
            foreach (object value in Enum.GetValues(enumType))
            {
                items.Add(new GenericListItem { Text = value.ToString(), Value = value });
            }

            return items;
        }
    }
}
