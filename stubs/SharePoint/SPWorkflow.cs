// Stand-in for SharePoint Server's workflow templates and associations: a web's templates by name,
// and the associations a list keeps.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SharePoint.Workflow
{
    public partial class SPWorkflowTemplate
    {
        /// <summary>Stand-in: a template, as a seed adds it to a web's WorkflowTemplates.</summary>
        public SPWorkflowTemplate(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
    }

    public partial class SPWorkflowTemplateCollection : List<SPWorkflowTemplate>
    {
        /// <summary>The template of that name, or null; the stand-in keeps one name per template, whatever the culture.</summary>
        public SPWorkflowTemplate GetTemplateByName(string name, CultureInfo culture)
        {
            return Find(t => t.Name == name);
        }
    }

    public partial class SPWorkflowAssociation
    {
        SPWorkflowAssociation() { }

        public static SPWorkflowAssociation CreateListAssociation(SPWorkflowTemplate template, string name, SPList taskList, SPList historyList)
        {
            return new SPWorkflowAssociation { Id = Guid.NewGuid(), BaseTemplate = template, Name = name, TaskList = taskList, HistoryList = historyList };
        }

        public Guid Id { get; private set; }
        public SPWorkflowTemplate BaseTemplate { get; private set; }
        public string Name { get; set; }
        public SPList TaskList { get; private set; }
        public SPList HistoryList { get; private set; }
        public bool AllowManual { get; set; }
        public bool AutoStartCreate { get; set; }
        public bool AutoStartChange { get; set; }
        public bool Enabled { get; set; }
    }

    public partial class SPWorkflowAssociationCollection : List<SPWorkflowAssociation>
    {
        internal SPWorkflowAssociationCollection() { }

        public new SPWorkflowAssociation Add(SPWorkflowAssociation association)
        {
            base.Add(association);
            return association;
        }

        /// <summary>The association of that name, or null; the stand-in keeps one name per association, whatever the culture.</summary>
        public SPWorkflowAssociation GetAssociationByName(string name, CultureInfo culture)
        {
            return Find(a => a.Name == name);
        }

        /// <summary>Stores the association in place of the one with its ID.</summary>
        public void Update(SPWorkflowAssociation association)
        {
            int i = FindIndex(a => a.Id == association.Id);
            if (i < 0)
                throw new ArgumentException("Association does not exist: " + association.Id);
            this[i] = association;
        }
    }
}
