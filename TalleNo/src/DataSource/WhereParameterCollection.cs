/*
 * Holds a data source's where-rules as a list and turns them into a nested CAML query or a filter
 * expression string. Add stamps each rule with the collection's DataSource. ToCAMLCode walks
 * backward from the last rule, and ToDataSourceFilter walks forward, joining rules by each one's
 * own Relation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml.Serialization;

namespace TalleNo.DataSource
{

    [XmlRoot("WhereParameters")]
    public class WhereParameterCollection
        : List<WhereParameter>
    {
        private WelteraDataSource dataSource;

        /// <summary>
        /// This hides List.Add, so only calls through this type set DataSource. Setting DataSource
        /// later does not update rules already added.
        /// </summary>
        public void Add(
          WhereParameter whereParameter)
        {
            base.Add(whereParameter);
            whereParameter.DataSource = this.DataSource;
        }



        public WelteraDataSource DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }


        public void ToCAMLCode(StringBuilder sb)
        {
            if (this.Count > 0)
            {
                // An empty collection writes nothing.
                this.ExportParam(sb, this[this.Count - 1]);
            }
        }

        public void ToDataSourceFilter(StringBuilder sb)
        {
            bool first = true;
            foreach (var p in this)
            {
                // A rule with an empty value is skipped with its joiner.
                if (string.IsNullOrEmpty(p.GetFieldValue()))
                    continue;
                // The joiner comes from the rule being appended, not from the one before it. With
                // A, an empty B, and C set to OR, the result is "A OR C". Any Relation other than
                // AND gives OR.
                if (!first)
                {
                    if (p.Relation == Relation.AND)
                    {
                        sb.Append(" AND ");
                    }
                    else
                    {
                        sb.Append(" OR ");
                    }
                }
                first = false;
                p.ToDataSourceFilter(sb);
            }
        }

        /// <summary>
        /// Each rule with a predecessor wraps everything before it. For rules A, B, C the output is
        /// C start, B start, A, B, B end, C, C end. The recursion depth equals the rule count.
        /// </summary>
        private void ExportParam(StringBuilder sb, WhereParameter whereParam)
        {
            WhereParameter previous = this.GetPrev(whereParam);
            if (previous != null)
            {
                whereParam.StartCAMLOperator(sb);
                this.ExportParam(sb, previous);
            }
            whereParam.ToCAMLCode(sb);
            if (previous != null)
            {
                whereParam.EndCAMLOperator(sb);
            }
        }


        private WhereParameter GetPrev(WhereParameter whereParam)
        {
            int i = this.IndexOf(whereParam);
            if (i > 0)
            {
                return this[i - 1];
            }
            else
            {
                return null;
            }
        }
    }
}
