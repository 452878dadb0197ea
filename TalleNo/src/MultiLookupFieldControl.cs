/*
 * Lets a lookup field hold several items through the grid's checkbox selection instead of its
 * focused row. Value turns the selected rows into an SPFieldLookupValueCollection, and
 * SetFieldControlValue selects rows by their lookup IDs. The base class's New-mode initial value
 * also goes through this override.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using DevExpress.Web.ASPxGridView;

namespace TalleNo
{
    public class MultiLookupFieldControl : LookupPlusFieldControl
    {
        public override object Value
        {
            get
            {
                EnsureChildControls();
                // Each selected row yields its key and display value, so a row with key 3 and text
                // Apple becomes SPFieldLookupValue(3, Apple). No selection gives null.
                List<object> rows = WelteraCtrl.GridView.GetSelectedFieldValues(KeyID, ShowField);
                if (rows.Count == 0) return null;
                else
                {
                    SPFieldLookupValueCollection values = new SPFieldLookupValueCollection();
                    foreach (object[] row in rows) values.Add(new SPFieldLookupValue(int.Parse(row[0].ToString()), row[1].ToString()));
                    return values;
                }
            }
            set
            {
                EnsureChildControls();
                SetFieldControlValue(value);
            }
        }

        protected override void SetFieldControlValue(Object value)
        {
            if (WelteraCtrl != null && ds != null && value != null)
            {
                // The value must be an SPFieldLookupValueCollection; any other non-null type makes
                // this cast throw. The selection is cleared first, so it holds the value's rows alone.
                SPFieldLookupValueCollection lvc = (SPFieldLookupValueCollection)value;
                WelteraCtrl.GridView.Selection.UnselectAll();
                for (int i = 0; i < lvc.Count; i++)
                {
                    WelteraCtrl.GridView.Selection.SetSelectionByKey(lvc[i].LookupId, true);                
                }
            }
        }

    }
}
