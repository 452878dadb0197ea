/*
 * Builds CAML queries against SharePoint lists.
 */
using System;
using Microsoft.SharePoint;

namespace CalsaVio.Core
{
    public class Queries
    {

        /// <summary>
        /// Returns the items, in all folders of the list, whose lookup field fieldName points to
        /// item itemId. For fieldName "Parent" and itemId 7, the query matches lookup ID 7. The
        /// field name is XML-escaped before it is put into the CAML.
        /// </summary>
        public static SPListItemCollection GetLookupItemsRecursiveAll(SPList list, string fieldName, int itemId)
        {
            SPQuery myQuery = new SPQuery();
            myQuery.ViewAttributes = "Scope='RecursiveAll'";
            myQuery.Query = string.Format("<Where><Eq><FieldRef Name='{0}' Type='Integer' LookupId='True'></FieldRef><Value Type='Integer'>{1}</Value></Eq></Where>", System.Security.SecurityElement.Escape(fieldName), itemId);
            return list.GetItems(myQuery);
        }
    
    
    }
}
