/*
 * Designer collection editor for field lists that lets the user select only one item at a time.
 */
using System;
using System.ComponentModel.Design;

namespace TalleNo.DataSource
{
    public class FieldsCollectionEditor : CollectionEditor
    {
        public FieldsCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        /// <summary>
        /// Every item the editor creates is a new Field.
        /// </summary>
        protected override Type CreateCollectionItemType()
        {
            return typeof(Field);
        }
    }
}
