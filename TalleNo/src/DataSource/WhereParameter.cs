/*
 * Defines a where-clause parameter whose value source is chosen through ParameterType.
 * WhereParameter holds an inner AbstractWhereParameter and sends its data source, field name,
 * operator, relation, value and default value to that inner object once it exists; until then,
 * these go to its own base members. The first set of ParameterType creates the matching inner
 * subclass and passes it to CloneTo. GetFieldValue then asks the inner parameter, which reads a
 * literal value, a page control, a query-string entry, a cookie or a session item. The collection
 * editor lets the designer add only WhereParameter items, one at a time.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint.Utilities;
using System.Drawing.Design;

namespace TalleNo.DataSource
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WhereParameter : AbstractWhereParameter
    {
        /// <summary>
        /// Null until ParameterType is first set; while it is null, every overridden property below
        /// uses the base storage of this object.
        /// </summary>
        private AbstractWhereParameter whereParameter;

        /// <summary>
        /// Like the properties that follow, this reads and writes the inner parameter when it
        /// exists and the base otherwise, so a value set before the type is chosen stays on this
        /// object.
        /// </summary>
        public override WelteraDataSource DataSource
        {
            get
            {
                if (whereParameter != null) return whereParameter.DataSource;
                else return base.DataSource;
            }
            set
            {
                if (whereParameter != null) whereParameter.DataSource = value;
                else base.DataSource = value;
            }
        }

        public override string DefaultValue
        {
            get
            {
                if (whereParameter != null) return whereParameter.DefaultValue;
                else return base.DefaultValue;
            }
            set
            {
                if (whereParameter != null) whereParameter.DefaultValue = value;
                else base.DefaultValue = value;
            }
        }

        public override string FieldName
        {
            get
            {
                if (whereParameter != null) return whereParameter.FieldName;
                else return base.FieldName;
            }
            set
            {
                if (whereParameter != null) whereParameter.FieldName = value;
                else base.FieldName = value;
            }
        }

        public override OperatorType OperatorType
        {
            get
            {
                if (whereParameter != null) return whereParameter.OperatorType;
                else return base.OperatorType;
            }
            set
            {
                if (whereParameter != null) whereParameter.OperatorType = value;
                else base.OperatorType = value;
            }
        }

        public override Relation Relation
        {
            get
            {
                if (whereParameter != null) return whereParameter.Relation;
                else return base.Relation;
            }
            set
            {
                if (whereParameter != null) whereParameter.Relation = value;
                else base.Relation = value;
            }
        }

        public override string Value
        {
            get
            {
                if (whereParameter != null) return whereParameter.Value;
                else return base.Value;
            }
            set
            {
                if (whereParameter != null) whereParameter.Value = value;
                else base.Value = value;
            }
        }

        [NotifyParentProperty(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Parameter type")]
        public ParameterType ParameterType
        {
            get
            {
                // With no inner parameter, the type reports Value; any inner type not matched
                // above, including WhereProfilParameter, reports Profil.
                if (whereParameter == null) return ParameterType.Value;
                else if ((whereParameter as WhereValueParameter) != null) return ParameterType.Value;
                else if ((whereParameter as WhereControlParameter) != null) return ParameterType.Control;
                else if ((whereParameter as WhereQueryStringParameter) != null) return ParameterType.QueryString;
                else if ((whereParameter as WhereSessionParameter) != null) return ParameterType.Session;
                else if ((whereParameter as WhereFormParameter) != null) return ParameterType.Form;
                else return ParameterType.Profil;
            }
            set
            {
                // Only the first set has an effect: once an inner parameter exists, setting a
                // different type leaves it unchanged.
                if (whereParameter == null)
                {
                    switch (value)
                    {
                        case ParameterType.Value:
                            whereParameter = new WhereValueParameter();
                            break;
                        case ParameterType.Control:
                            whereParameter = new WhereControlParameter();
                            break;
                        case ParameterType.QueryString:
                            whereParameter = new WhereQueryStringParameter();
                            break;
                        case ParameterType.Session:
                            whereParameter = new WhereSessionParameter();
                            break;
                        case ParameterType.Form:
                            whereParameter = new WhereFormParameter();
                            break;
                        // Profil and any other enum value both create a profile parameter.
                        default:
                            whereParameter = new WhereProfilParameter();
                            break;
                    }
                    // The new inner parameter is handed to CloneTo right after creation, before
                    // any forwarded property can reach it.
                    CloneTo(whereParameter);
                }
            }
        }

        internal override string GetFieldValue()
        {
            // With no inner parameter there is no source to read, so the result is empty.
            if (whereParameter != null) return whereParameter.GetFieldValue();
            return String.Empty;
        }
    }
    internal class WhereValueParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            // The literal Value is itself the result.
            return Value;
        }
    }
    internal class WhereControlParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            if (DataSource != null && DataSource.Page != null)
            {
                // Value holds the control ID passed to Page.FindControl. The first matching
                // control kind decides which property is read; a control that is not found, or is
                // of another kind, gives an empty string.
                Control c = DataSource.Page.FindControl(Value);
                if (c as TextBox != null) return ((TextBox)c).Text;
                if (c as DropDownList != null) return ((DropDownList)c).SelectedValue;
                if (c as Label != null) return ((Label)c).Text;
                if (c as System.Web.UI.HtmlControls.HtmlInputText != null) return ((System.Web.UI.HtmlControls.HtmlInputText)c).Value;
                if (c as ListBox != null) return ((ListBox)c).SelectedValue;
            }
            return String.Empty;
        }
    }
    internal class WhereQueryStringParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            if (DataSource != null && DataSource.Page != null)
            {
                // Value is the query-string key; a missing key gives null rather than an empty
                // string.
                return DataSource.Page.Request.QueryString[Value];
            }
            return String.Empty;
        }
    }
    internal class WhereCookieParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            if (DataSource != null && DataSource.Page != null)
            {
                // Value is the cookie name whose value is returned.
                return DataSource.Page.Request.Cookies[Value].Value;
            }
            return String.Empty;
        }
    }
    internal class WhereSessionParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            if (DataSource != null && DataSource.Page != null)
            {
                // Value is the session key; a missing key gives null, and a stored object that is
                // not a string makes the cast throw.
                return (string)DataSource.Page.Session[Value];
            }
            return String.Empty;
        }
    }
    internal class WhereFormParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            // Form parameters read nothing and return an empty string.
            return String.Empty;
        }
    }
    internal class WhereProfilParameter : AbstractWhereParameter
    {
        internal override string GetFieldValue()
        {
            // Profile parameters read nothing and return an empty string.
            return String.Empty;
        }
    }

    public class WhereParameterCollectionEditor : CollectionEditor
    {
        public WhereParameterCollectionEditor(Type type) : base(type)
        {
        }

        protected override bool CanSelectMultipleInstances()
        {
            // The designer's collection editor lets only one item be selected at a time.
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            // New items added in the editor are always created as WhereParameter.
            return typeof(WhereParameter);
        }
    }
}
