/*
 * Holds the shared constants for the workflow code: the name of the configuration list and of its
 * fields, the subject and body texts for notification emails and text messages, and list field
 * names.
 */
using System;

namespace CalsaVio.Core
{
    public static class WorkflowConfig
    {
        // configuration
        public const String configurationList = "WorkflowConfiguration";
        public const String approversField = "Approvers";
        public const String approvers2Field = "Approvers2";
        public const String notificationTypeField = "NotificationType";
        /// <summary>
        /// Same as the static name that addFieldToList gives the status choice field.
        /// </summary>
        public const String statusField = "Status";

        // new order email subject
        public const String subject = "Шинэ захиалга: ";
        /// <summary>
        /// Ends in a colon and space, like subject, so text can follow it directly.
        /// </summary>
        public const String responseSubject = "Хүсэлтийн хариу: ";

        // new order text message body
        public const String smsBody = "Шинэ захиалга ирсэн байна.";

        // new order email body
        public const String approverBody = "Шинэ захиалга ирсэн байна.";
        /// <summary>
        /// Begins with a space so it reads correctly when placed right after other text.
        /// </summary>
        public const String approver2Body = " шинэ захиалгыг зөвшөөрсөн байна. Та бэлэн болгох шаардлагатай байна.";

        // email after a task is updated
        public const String rejected = "Таны хүсэлтийг татгалзсан байна.";
        public const String approved = "Таны хүсэлтийг зөвшөөрсөн байна.";
        public const String completed = "Таны захиалга бэлэн болсон байна.";

        // field names
        public const String fieldCreatedBy = "Created By";
        public const String fieldModifiedBy = "Modified By";
        /// <summary>
        /// This is the static name addFieldToList gives the due date field, not its localized
        /// display name.
        /// </summary>
        public const String fieldDueDate = "ExactDate";
    }
}
