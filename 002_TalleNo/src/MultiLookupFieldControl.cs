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
                // Each selected row gives [key, display]; the key must parse as an int to build an
                // SPFieldLookupValue.
                List<object> keys = WelteraCtrl.GridView.GetSelectedFieldValues(KeyID, ShowField);
                if (keys.Count == 0) return null;
                else
                {
                    SPFieldLookupValueCollection so = new SPFieldLookupValueCollection();
                    foreach (object[] k in keys) so.Add(new SPFieldLookupValue(int.Parse(k[0].ToString()), k[1].ToString()));
                    return so;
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
