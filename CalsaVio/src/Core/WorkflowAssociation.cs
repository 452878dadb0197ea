/*
 * Attaches a workflow template to a list, detaches an association by name, or re-saves a list's
 * first association. Each method opens the site collection from its ID, opens a web from it,
 * changes the list and then disposes that web. The site and web fields are shared by all three
 * methods and are replaced on each call. Creating an association first makes sure the history and
 * task lists exist, creating hidden ones if needed, because the association is bound to both.
 */
using System;
using System.Collections.Generic;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;

namespace CalsaVio.Core
{
    public class WorkflowAssociation
    {
        /// <summary>
        /// Reassigned by every public method; the using block disposes the site when each call
        /// returns, so neither field holds a usable object afterwards.
        /// </summary>
        SPSite site;
        SPWeb web;
        SPList historyList;
        SPList taskList;
        String taskListName = "Workflow Tasks";
        String historyListName = "Workflow History";

        public WorkflowAssociation()
        {
        }

        public void CreateWorkflowAssociation(String listName, String workflowTemplateName, Guid siteID)
        {
            using (site = new SPSite(siteID))
            {
                web = site.OpenWeb();


                SPList list = web.Lists[listName];

                try
                {
                    // Looking up a missing list title throws ArgumentException, and that exception
                    // is the cue to create the list instead.
                    historyList = web.Lists[historyListName];

                }
                catch (ArgumentException)
                {
                    Guid historyListId = web.Lists.Add(historyListName, "", SPListTemplateType.WorkflowHistory);
                    historyList = web.Lists[historyListId];
                    // The created list is marked hidden so it is not shown among the site's
                    // ordinary lists.
                    historyList.Hidden = true;
                    historyList.Update();
                }

                try
                {
                    taskList = web.Lists[taskListName];

                }
                catch (ArgumentException)
                {
                    Guid taskListId = web.Lists.Add(taskListName, "", SPListTemplateType.Tasks);
                    taskList = web.Lists[taskListId];
                    taskList.Hidden = true;
                    taskList.Update();
                }

                // Unsafe updates stay on only for the association and list changes below and are
                // switched off before the web is disposed.
                web.AllowUnsafeUpdates = true;
                SPWorkflowTemplate template = web.WorkflowTemplates.GetTemplateByName(workflowTemplateName, System.Globalization.CultureInfo.CurrentCulture);

                // The association is named after the template; a repeat call adds no second one.
                SPWorkflowAssociation wfAssociation = SPWorkflowAssociation.CreateListAssociation(template, template.Name, taskList, historyList);
                // The workflow can be started by hand and starts on its own when an item is
                // created, but not when one is changed.
                wfAssociation.AllowManual = true;
                wfAssociation.AutoStartCreate = true;
                wfAssociation.AutoStartChange = false;
                if (list.WorkflowAssociations.GetAssociationByName(template.Name, System.Globalization.CultureInfo.CurrentCulture) == null)
                {
                    list.WorkflowAssociations.Add(wfAssociation);
                }
                wfAssociation.Enabled = true;

                // Saves the list so the association changes are stored.
                list.Update();
                web.AllowUnsafeUpdates = false;
                // OpenWeb returns a web this code must dispose itself; the using block disposes
                // only the site.
                web.Dispose();
            }
        }

        /// <summary>
        /// workflowName must match an association's name in the current culture;
        /// CreateWorkflowAssociation names each association after its template.
        /// </summary>
        public void RemoveWorkflowAssociationFromList(String listName, String workflowName, Guid siteID)
        {
            using (site = new SPSite(siteID))
            {
                web = site.OpenWeb();
                web.AllowUnsafeUpdates = true;
                SPList list = web.Lists[listName];

                // The association named workflowName is removed.
                list.WorkflowAssociations.Remove(list.WorkflowAssociations.GetAssociationByName(workflowName, System.Globalization.CultureInfo.CurrentCulture));

                    list.Update();
                    web.AllowUnsafeUpdates = false;
                    web.Dispose();
            }
        }

        public void UpdateWorkflowAssociation(String listName, Guid siteID)
        {
            using (site = new SPSite(siteID))
            {
                web = site.OpenWeb();
            
                web.AllowUnsafeUpdates = true;
                SPList list = web.Lists[listName];

                // Only the association at index 0 is saved again; any others on the list are left
                // untouched.
                list.WorkflowAssociations.Update(list.WorkflowAssociations[0]);

                list.Update();
                web.AllowUnsafeUpdates = false;
                web.Dispose();
            }
        }

    }
}
