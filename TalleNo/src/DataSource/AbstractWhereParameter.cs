/*
 * Holds one filter rule (field, operator, value and relation to the rule before it) and writes it
 * out in two query forms: a DataView-style filter expression and a CAML comparison element.
 * Subclasses supply GetFieldValue, the value both writers actually emit. For CAML,
 * WhereParameterCollection calls StartCAMLOperator, recurses into the previous rule, then calls
 * ToCAMLCode and EndCAMLOperator, so each rule's And or Or element wraps its predecessor and
 * itself. CloneTo copies every setting onto another instance.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Data;

namespace TalleNo.DataSource
{
    /// <summary>
    /// ExpandableObjectConverter lets a designer property grid show the rule's settings as
    /// expandable sub-properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class AbstractWhereParameter
    {
        /// <summary>
        /// Both string fields start empty, so Value and DefaultValue read as "" rather than null
        /// until they are set.
        /// </summary>
        private string _value = string.Empty;
        private string defaultValue = string.Empty;
        private WelteraDataSource dataSource;
        #region Property

        /// <summary>
        /// WhereParameterCollection.Add sets this, and CloneTo copies the same reference, so a
        /// clone shares its source's data source.
        /// </summary>
        public virtual WelteraDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Until it is set, relation holds the enum's zero value.
        /// </summary>
        private Relation relation;

        [Category("Behavior"),
        DefaultValue(""),
        NotifyParentProperty(true),
        Description("Relation type")]
        public virtual Relation Relation
        {
            get { return relation; }
            set { this.relation = value; }
        }

        private string fieldName;

        [NotifyParentProperty(true),
        Category("Behavior"),
        DefaultValue(""),
        Description("Field name")]
        public virtual string FieldName
        {
            get { return fieldName; }
            set { this.fieldName = value; }
        }

        /// <summary>
        /// This is the raw configured text; the two query writers use GetFieldValue instead, and
        /// only ToClause reads Value directly.
        /// </summary>
        [Category("Behavior"),
        DefaultValue(""),
        NotifyParentProperty(true),
        Description("Value")]
        public virtual string Value
        {
            get { return _value; }
            set { this._value = value; }
        }


        /// <summary>
        /// Within this class it is only stored and copied by CloneTo.
        /// </summary>
        [Category("Behavior"),
        DefaultValue(""),
        NotifyParentProperty(true),
        Description("Default value")]
        public virtual string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        /// Returns the value actually used in the query; an empty result makes ToDataSourceFilter
        /// skip the rule.
        /// </summary>
        internal abstract string GetFieldValue();

        private OperatorType operatorType;

        [NotifyParentProperty(true),
        Category("Behavior"),
        DefaultValue(""),
        Description("Operator type")]
        public virtual OperatorType OperatorType
        {
            get { return operatorType; }
            set { operatorType = value; }
        }
        #endregion

        #region ToXXX

        /// <summary>
        /// Must be paired with EndCAMLOperator under the same Relation; changing Relation between
        /// the two calls writes mismatched tags.
        /// </summary>
        public void StartCAMLOperator(StringBuilder sb)
        {
            // Relation values other than AND and OR write no wrapper element.
            if (this.Relation == Relation.AND)
            {
                sb.AppendLine("  <And>");
            }
            else if (this.Relation == Relation.OR)
            {
                sb.AppendLine("  <Or>");
            }
        }
        public void EndCAMLOperator(StringBuilder sb)
        {
            if (this.Relation == Relation.AND)
            {
                sb.AppendLine("  </And>");
            }
            else if (this.Relation == Relation.OR)
            {
                sb.AppendLine("  </Or>");
            }
        }

        /// <summary>
        /// Builds a readable summary from enum names and the raw Value, e.g. AND - Title - Equal -
        /// abc.
        /// </summary>
        public string ToClause()
        {
            return this.Relation.ToString() + " - " + this.FieldName + " - " + this.OperatorType.ToString() + " - " + this.Value;
        }


        /// <summary>
        /// Appends the rule in DataView filter syntax, for example Title = 'O''Neil' or Title LIKE
        /// '%abc%'.
        /// </summary>
        public void ToDataSourceFilter(StringBuilder sb)
        {

            // The collection also calls GetFieldValue to decide whether to write a joiner, so both
            // calls must agree or a joiner is written with no rule after it.
            string fieldValue = this.GetFieldValue();

            // An empty value writes nothing (WhereParameterCollection then writes no joiner).
            if (string.IsNullOrEmpty(fieldValue) == false)
            {


                // The field name is written as is, without brackets or escaping.
                sb.Append(this.FieldName);
                // An OperatorType outside these eight cases writes no operator and no opening
                // quote.
                if (this.OperatorType == OperatorType.Equal)
                {

                    sb.Append(" = '");
                }
                else if (this.OperatorType == OperatorType.NotEqual)
                {
                    sb.Append(" <> '");
                }
                else if (this.OperatorType == OperatorType.LessThan)
                {
                    sb.Append(" < '");
                }
                else if (this.OperatorType == OperatorType.MoreThan)
                {
                    sb.Append(" > '");
                }
                else if (this.OperatorType == OperatorType.MoreThanEqual)
                {
                    sb.Append(" >= '");
                }
                else if (this.OperatorType == OperatorType.LessThanEqual)
                {
                    sb.Append(" <= '");
                }
                else if (this.OperatorType == OperatorType.StartWith)
                {
                    // StartWith writes its value followed by %, so "ab" becomes LIKE 'ab%'.
                    sb.Append("  LIKE '");
                }
                else if (this.OperatorType == OperatorType.Contains)
                {
                    // Contains wraps the value on both sides, so abc becomes LIKE '%abc%'.
                    sb.Append(" LIKE '%");
                }

                // Single quotes are doubled so the value stays inside its quoted literal.
                sb.Append(fieldValue.Replace("'", "''"));

                // Each closing branch mirrors its opening one; for Equal with O'Neil on field
                // Title the whole output is Title = 'O''Neil' followed by a space.
                if (this.OperatorType == OperatorType.Equal)
                {

                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.NotEqual)
                {
                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.LessThan)
                {
                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.MoreThan)
                {
                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.MoreThanEqual)
                {
                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.LessThanEqual)
                {
                    sb.Append("' ");
                }
                else if (this.OperatorType == OperatorType.StartWith)
                {
                    sb.Append("%' ");
                }
                else if (this.OperatorType == OperatorType.Contains)
                {
                    // Unlike the other cases, Contains ends without a trailing space.
                    sb.Append("%'");
                }
            }

        }


        /// <summary>
        /// Writes one comparison, e.g. Equal on Title with abc gives an Eq element holding FieldRef
        /// Name="Title" and Value abc. Unlike ToDataSourceFilter it does not skip an empty value,
        /// which gives an empty Value element. No Type attribute is written on Value.
        /// </summary>
        public void ToCAMLCode(StringBuilder sb)
        {
            if (this.OperatorType == OperatorType.Equal)
            {
                sb.AppendLine("  <Eq>");
            }
            else if (this.OperatorType == OperatorType.NotEqual)
            {
                sb.AppendLine("  <Neq>");
            }
            else if (this.OperatorType == OperatorType.LessThan)
            {
                sb.AppendLine("  <Lt>");
            }
            else if (this.OperatorType == OperatorType.MoreThan)
            {
                sb.AppendLine("  <Gt>");
            }
            else if (this.OperatorType == OperatorType.MoreThanEqual)
            {
                sb.AppendLine("  <Geq>");
            }
            else if (this.OperatorType == OperatorType.LessThanEqual)
            {
                sb.AppendLine("  <Leq>");
            }
            else if (this.OperatorType == OperatorType.StartWith)
            {
                sb.AppendLine("  <BeginsWith>");
            }
            else if (this.OperatorType == OperatorType.Contains)
            {
                sb.AppendLine("  <Contains>");
            }
            // The field name is inserted as is; only the value below is XML-escaped.
            sb.AppendLine("      <FieldRef Name=\"" + this.FieldName + "\" />");
            // The value is XML-escaped so characters such as < or & do not break the CAML markup.
            sb.AppendLine("      <Value>" + System.Security.SecurityElement.Escape(this.GetFieldValue()) + "</Value>");
            // The closing tag follows the same OperatorType as the opening one; an operator
            // outside these cases leaves FieldRef and Value with no enclosing element.
            if (this.OperatorType == OperatorType.Equal)
            {
                sb.AppendLine("  </Eq>");
            }
            else if (this.OperatorType == OperatorType.NotEqual)
            {
                sb.AppendLine("  </Neq>");
            }
            else if (this.OperatorType == OperatorType.LessThan)
            {
                sb.AppendLine("  </Lt>");
            }
            else if (this.OperatorType == OperatorType.MoreThan)
            {
                sb.AppendLine("  </Gt>");
            }
            else if (this.OperatorType == OperatorType.MoreThanEqual)
            {
                sb.AppendLine("  </Geq>");
            }
            else if (this.OperatorType == OperatorType.LessThanEqual)
            {
                sb.AppendLine("  </Leq>");
            }
            else if (this.OperatorType == OperatorType.StartWith)
            {
                sb.AppendLine("  </BeginsWith>");
            }
            else if (this.OperatorType == OperatorType.Contains)
            {
                sb.AppendLine("  </Contains>");
            }
        }

        #endregion

        /// <summary>
        /// The constructor is protected, so instances come only from subclasses that implement
        /// GetFieldValue.
        /// </summary>
        protected AbstractWhereParameter()
        {
        }

        #region Clone

        /// <summary>
        /// Copies every setting, including the data source reference, onto another parameter.
        /// </summary>
        internal void CloneTo(AbstractWhereParameter whereParameter)
        {
            // The backing fields are read directly, but they are assigned through the target's
            // virtual property setters, so any overrides on the target run during the copy.
            whereParameter.DataSource = this.dataSource;
            whereParameter.DefaultValue = this.defaultValue;
            whereParameter.FieldName = this.fieldName;
            whereParameter.OperatorType = this.operatorType;
            whereParameter.Relation = this.relation;
            // Value is copied as raw text; what the target later emits still depends on its own
            // GetFieldValue.
            whereParameter.Value = this._value;
        }

        #endregion
    }
}
