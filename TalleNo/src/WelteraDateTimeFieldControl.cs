/*
 * Edits a SharePoint date/time field with a DevExpress date editor, leaving Display mode and
 * cached values to the base class. CreateChildControls builds and configures the editor under the
 * ServerControl ID. OnPreRender later finds it by that ID to set defaults for new items, and the
 * Value property reads and writes its Date. For an events-list end date, Validate compares the
 * value with the start date read from the sibling control of this class in FieldControlCollection.
 * That check is skipped when IsRecurrence finds a visible recurrence panel, and IsRecurrence and
 * RecurrenceField cache their lookups in instance fields.
 */
namespace TalleNo
{
    using System;
    using System.Globalization;
    using System.Web.UI;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    using System.Security.Permissions;
    using Microsoft.SharePoint.Security;
    using DevExpress.Web.ASPxEditors;

    public class WelteraDateTimeFieldControl : BaseWelteraFieldControl
    {
        #region Private Members And Constants
        /// <summary>
        /// Internal field names matched in OnPreRender to pick the defaults for CallTrack and
        /// Circulation lists.
        /// </summary>
        private const string CallTimeFieldName = "CallTime";
        private const string DueDateFieldName = "DueDate";
        /// <summary>
        /// Null means the recurrence lookup has not run yet; after the first read of IsRecurrence
        /// it holds the cached answer.
        /// </summary>
        private bool? m_isRecurrence;
        private RecurrenceField m_RecurrenceField;

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // With a cached field value, only the base children are built and no date editor is
            // created.
            if (base.IsFieldValueCached)
            {
                base.CreateChildControls();
            }
            else
            {
                WelteraDateTimeField field = (WelteraDateTimeField)this.Field;
                if (field != null)
                {
                    if (base.ControlMode == SPControlMode.Display)
                    {
                        base.CreateChildControls();
                    }
                    else
                    {
                        // The editor is created before the base builds its children, and Controls
                        // is cleared afterwards, so the date editor added at the end is the only
                        // child of this control.
                        this.WelteraEdit = new ASPxDateEdit();
                        base.CreateChildControls();
                        this.Controls.Clear();
                        // OnPreRender locates the editor by this same ID through
                        // TemplateContainer.FindControl, so the two must stay in step.
                        this.WelteraEdit.ID = this.ServerControl;
                        WelteraCtrl.CssClass = this.CssClass;
                        WelteraCtrl.TabIndex = this.TabIndex;
                        WelteraCtrl.ToolTip = SPHttpUtility.NoEncode(field.Title);
                        if (!string.IsNullOrEmpty(field.NullText))
                        {
                            WelteraCtrl.NullText = field.NullText;
                        }
                        // Display and edit formats are the same string, so the text typed matches
                        // the text shown; any other display format keeps the editor defaults.
                        if (field.DisplayFormat == SPDateTimeFieldFormatType.DateOnly)
                        {
                            WelteraCtrl.DisplayFormatString = "yyyy/MM/dd";
                            WelteraCtrl.EditFormatString = WelteraCtrl.DisplayFormatString;
                            WelteraCtrl.EditFormat = EditFormat.Date;
                        }
                        else if (field.DisplayFormat == SPDateTimeFieldFormatType.DateTime)
                        {
                            WelteraCtrl.DisplayFormatString = "yyyy/MM/dd HH:mm:ss";
                            WelteraCtrl.EditFormatString = WelteraCtrl.DisplayFormatString;
                            WelteraCtrl.EditFormat = EditFormat.DateTime;
                        }
                        // These bounds also drive the Value getter, which returns null for a Date
                        // outside them.
                        WelteraCtrl.MinDate = new DateTime(1000, 1, 1, 1, 1, 1);
                        WelteraCtrl.MaxDate = new DateTime(2199, 1, 1, 1, 1, 1);
                        WelteraCtrl.UseMaskBehavior = true;
                        this.WelteraEdit.TabIndex = this.TabIndex;
                        if (string.IsNullOrEmpty(this.WelteraEdit.ToolTip))
                        {
                            this.WelteraEdit.ToolTip = field.Title;
                        }
                        this.Controls.Add(this.WelteraEdit);

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Typed view of WelteraEdit; the cast throws if WelteraEdit holds another editor type.
        /// </summary>
        private ASPxDateEdit WelteraCtrl
        {
            get { return (ASPxDateEdit)WelteraEdit; }
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {
            // EnsureChildControls runs first so the editor exists before it takes focus; in design
            // mode nothing happens.
            if (!base.InDesign)
            {
                this.EnsureChildControls();
                if (this.WelteraEdit != null)
                {
                    this.WelteraEdit.Focus();
                }
            }
        }

        /// <summary>
        /// Get Date from Control
        /// </summary>
        /// <param name="fieldControl"></param>
        /// <returns></returns>
        private DateTime GetDateValue(WelteraDateTimeFieldControl fieldControl)
        {
            // On a postback the value typed into the editor wins; otherwise, or when it is null,
            // the stored item value is used.
            object fieldValue = null;
            if (this.Page.IsPostBack)
            {
                fieldValue = fieldControl.Value;
            }
            if (fieldValue == null)
            {
                fieldValue = fieldControl.ItemFieldValue;
            }
            // Anything that is not a DateTime, including null, is rejected with a localized
            // ArgumentException.
            if (fieldValue == null || (!(fieldValue is DateTime)))
            {
                throw new ArgumentException(SPResource.GetString("WelteraDateTimeFieldInvalidValue"));
            }
            return (DateTime)fieldValue;
        }

        /// <summary>
        /// From Date to Datetime
        /// </summary>
        /// <param name="defaultDate"></param>
        /// <returns></returns>
        private DateTime GetNewDateTime(DateTime defaultDate)
        {
            // Reads a date and a time chosen on the request; when neither is present, defaultDate
            // is returned unchanged.
            string datePart = SPUtility.GetSelectedDateFromSource(base.Context.Request, base.Web, true);
            string timePart = SPUtility.GetSelectedTimeFromSource(base.Context.Request, true);
            if (string.IsNullOrEmpty(datePart) && string.IsNullOrEmpty(timePart))
            {
                return defaultDate;
            }
            int hour = 0;
            int minute = 0;
            // Stays true when the current local time is used, which later rounds the result to a
            // whole hour.
            bool useCurrentTime = true;
            SPFieldDateTime field = (SPFieldDateTime)base.Field;
            SPCalendarType calendarType = SPCalendarType.None;
            if (field.CalendarType != SPCalendarType.None)
            {
                calendarType = field.CalendarType;
            }
            else
            {
                // The field's own calendar type wins; the regional settings are used only when the
                // field has none.
                calendarType = (SPCalendarType)base.ItemContext.RegionalSettings.CalendarType;
            }
            SPTimeZone timeZone = base.ItemContext.RegionalSettings.TimeZone;
            DateTime utcNow = DateTime.UtcNow;
            DateTime localNow = timeZone.UTCToLocalTime(utcNow);
            // Offset of local time from UTC under the regional time zone, passed as text to
            // DateOptions.
            TimeSpan span = localNow.Subtract(utcNow);
            DateOptions options = new DateOptions(base.ItemContext.RegionalSettings.LocaleId.ToString(CultureInfo.InvariantCulture), calendarType, null, base.ItemContext.RegionalSettings.FirstDayOfWeek.ToString(CultureInfo.InvariantCulture), base.ItemContext.RegionalSettings.AdjustHijriDays.ToString(CultureInfo.InvariantCulture), span.ToString(), datePart);
            if (string.IsNullOrEmpty(timePart))
            {
                hour = localNow.Hour;
                minute = localNow.Minute;
            }
            else
            {
                // The capturing group keeps the separators in the split, so "09:30" gives "09",
                // ":", "30", which is why the minute is read from index 2.
                string[] timeParts = new System.Text.RegularExpressions.Regex("(:)").Split(timePart);
                hour = int.Parse(timeParts[0], CultureInfo.InvariantCulture);
                minute = int.Parse(timeParts[2], CultureInfo.InvariantCulture);
                useCurrentTime = false;
                // An hour outside 0..23 or a minute outside 0..59 falls back to the current local
                // time and sets useCurrentTime.
                if ((hour < 0) || (hour > 23))
                {
                    hour = localNow.Hour;
                    minute = localNow.Minute;
                    useCurrentTime = true;
                }
                if ((minute < 0) || (minute > 59))
                {
                    hour = localNow.Hour;
                    minute = localNow.Minute;
                    useCurrentTime = true;
                }
            }
            SimpleDate selectedDate = options.SelectedDate;
            // A date in another calendar is converted to Gregorian through its Julian day number.
            if (calendarType != SPCalendarType.Gregorian)
            {
                try
                {
                    int dayNumber = SPIntlCal.LocalToJulianDay(calendarType, ref selectedDate, base.ItemContext.RegionalSettings.AdjustHijriDays);
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, dayNumber, ref selectedDate);
                }
                catch (ArgumentException)
                {
                    // A date the calendar conversion rejects falls back to defaultDate.
                    return defaultDate;
                }
            }
            DateTime result = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day, hour, minute, 0);
            result = timeZone.LocalTimeToUTC(result);
            // With the current time, an hour is added and the minutes are zeroed below: local
            // 14:37 at a zero UTC offset becomes 15:37, then 15:00.
            if (useCurrentTime)
            {
                result = result.AddHours(1.0);
            }
            // Seconds are always dropped; minutes are kept only for an explicitly chosen time.
            return new DateTime(result.Year, result.Month, result.Day, result.Hour, useCurrentTime ? 0 : result.Minute, 0);
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (base.ControlMode != SPControlMode.Display)
            {
                // On the first load of a blog post's PublishedDate, the editor is set to now
                // unless the item already has a published version.
                if ((!this.Page.IsPostBack && (base.List != null)) && (base.List.BaseTemplate == SPListTemplateType.Posts))
                {
                    if ((base.Field != null) && base.Field.InternalName.Equals("PublishedDate"))
                    {
                        this.EnsureChildControls();
                        bool hasPublishedVersion = false;
                        if (base.ControlMode != SPControlMode.New)
                        {
                            SPListItem listItem = base.ItemContext.ListItem;
                            if (listItem != null)
                            {
                                hasPublishedVersion = listItem.HasPublishedVersion;
                            }
                        }
                        if (!hasPublishedVersion)
                        {
                            WelteraCtrl.Date = DateTime.UtcNow;
                        }
                    }
                }
                if (base.List.BaseTemplate == SPListTemplateType.Events)
                {
                    // The client script always ensures the calendar helper instance, but calls
                    // init only on the first load of a new item.
                    bool initFields = !this.Page.IsPostBack && (base.ControlMode == SPControlMode.New);
                    ScriptLink.RegisterOnDemand(this.Page, "SP.UI.ApplicationPages.Calendar.js", false);
                    string startupScript = "function _spAttachWelteraDateTimeFields(a1, a2, a3, a4){var fn = function(){SP.UI.ApplicationPages.WelteraDateTimeFields.ensureInstance();" + (initFields ? "SP.UI.ApplicationPages.WelteraDateTimeFields.init(a1, a2, a3, a4);" : string.Empty) + "};var defd;try {defd = typeof(SP.UI.ApplicationPages.WelteraDateTimeFields);} catch (e) {defd = 'undefined'}EnsureScript('SP.UI.ApplicationPages.Calendar.js', defd, fn );}_spBodyOnLoadFunctionNames.push('_spAttachWelteraDateTimeFields');";
                    this.Page.ClientScript.RegisterStartupScript(typeof(WelteraDateTimeField), "WelteraDateTimeField_Script", startupScript, true);
                }
            }
            if ((ControlMode == SPControlMode.New) && !Page.IsPostBack && Field != null)
            {
                // New-item defaults are set only on the first load, so a value the user entered is
                // not overwritten on postback.
                ASPxDateEdit dateEdit = (ASPxDateEdit)TemplateContainer.FindControl(ServerControl);
                if (dateEdit != null)
                {
                    if (Field.InternalName == CallTimeFieldName && List.BaseTemplate == SPListTemplateType.CallTrack)
                    {
                        DateTime tdNow = DateTime.UtcNow;
                        // Minutes are rounded down to a multiple of five: 10:37 becomes 10:35,
                        // with seconds zeroed.
                        DateTime tdNowSUp = new DateTime(tdNow.Year, tdNow.Month, tdNow.Day, tdNow.Hour, tdNow.Minute - tdNow.Minute % 5, 0);
                        dateEdit.Date = tdNowSUp;
                    }
                    else if (Field.InternalName == DueDateFieldName && List.BaseTemplate == SPListTemplateType.Circulation)
                    {
                        DateTime ldtNow = DateTime.Now;
                        // WorkDayEndHour is divided by 60 to get the hour, so 1020 gives 17:00;
                        // the date is then pushed a week ahead and converted to UTC.
                        DateTime ldtNew = new DateTime(ldtNow.Year, ldtNow.Month, ldtNow.Day, ItemContext.RegionalSettings.WorkDayEndHour / 60, 0, 0);
                        ldtNew = ldtNew.AddDays(7);
                        SPTimeZone timezone = ItemContext.RegionalSettings.TimeZone;
                        dateEdit.Date = timezone.LocalTimeToUTC(ldtNew);
                    }
                }
            }
        }
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Validate()
        {
            Validate(false);
        }
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public void Validate(bool validateMemberControl)
        {
            // Runs only outside Display mode and only while the control is still valid, so an
            // earlier failure is not overwritten.
            if ((ControlMode != SPControlMode.Display) && IsValid)
            {
                base.Validate();
                if (validateMemberControl && WelteraEdit != null)
                {
                    WelteraEdit.Validate();
                }
                if ((List.BaseTemplate == SPListTemplateType.Events) && (Field.Id == SPBuiltInFieldId.EndDate) && IsValid && !this.IsRecurrence)
                {
                    DateTime? startDate = null;
                    // Each control of this class in the form that edits StartDate supplies the
                    // start date; if several match, the last one wins.
                    DateTime dateValue = this.GetDateValue(this);
                    foreach (Control control in this.FieldControlCollection)
                    {
                        WelteraDateTimeFieldControl dateControl = control as WelteraDateTimeFieldControl;
                        if (dateControl != null && dateControl.Field.Id == SPBuiltInFieldId.StartDate)
                        {
                            startDate = this.GetDateValue(dateControl);
                        }
                    }
                    // When no start-date control is found, startDate stays empty and no error is
                    // raised.
                    if (startDate.HasValue && dateValue < startDate.Value)
                    {
                        this.IsValid = false;
                        base.ErrorMessage = SPResource.GetString("StartDateAfterEndDate");
                    }
                }
            }
        }
        private bool IsRecurrence
        {
            get
            {
                // The lookup runs once; the first RecurrenceField found decides the answer and the
                // loop stops there.
                if (!this.m_isRecurrence.HasValue)
                {
                    this.m_isRecurrence = false;
                    foreach (Control control in this.FieldControlCollection)
                    {
                        RecurrenceField field = control as RecurrenceField;
                        if (field != null)
                        {
                            field.UpdateFieldValueInItem();
                            RecurrenceDataControl dataControl = (RecurrenceDataControl)field.TemplateContainer.FindControl("RecurrenceDataField");
                            // The recurrence counts only when its data panel is visible; a hidden
                            // panel leaves the cached answer false.
                            if (!dataControl.Visible)
                            {
                                break;
                            }
                            this.m_isRecurrence = true;
                            break;
                        }
                    }
                }
                return this.m_isRecurrence.GetValueOrDefault();
            }
        }

        public RecurrenceField RecurrenceField
        {
            get
            {
                // Lazily finds the first RecurrenceField in the form; if there is none, the search
                // repeats on every read and null is returned.
                if (this.m_RecurrenceField == null)
                {
                    foreach (Control control in this.FieldControlCollection)
                    {
                        this.m_RecurrenceField = control as RecurrenceField;
                        if (this.m_RecurrenceField != null)
                        {
                            break;
                        }
                    }
                }
                return this.m_RecurrenceField;
            }
        }
        public override object Value
        {
            get
            {
                // EnsureChildControls makes sure the editor exists before its Date is read;
                // without an editor the value is null.
                this.EnsureChildControls();
                SPTimeZone timeZone = base.ItemContext.RegionalSettings.TimeZone;
                if (this.WelteraEdit != null)
                {
                    DateTime d = WelteraCtrl.Date;
                }
                else
                {
                    return null;
                }
                // DateTime.MaxValue is read as an empty editor and reported as null.
                if (WelteraCtrl.Date == DateTime.MaxValue)
                    return null;
                DateTime dt;
                try
                {
                    dt = WelteraCtrl.Date;
                }
                catch
                {
                    return null;
                }
                // Dates outside the MinDate..MaxDate range set in CreateChildControls are reported
                // as null rather than saved.
                if (dt < WelteraCtrl.MinDate || dt > WelteraCtrl.MaxDate)
                    return null;
                else
                    return dt; //already in same time zone than client picker Date !
            }
            set
            {
                this.EnsureChildControls();
                // A null assignment is ignored, leaving the editor's current Date in place.
                if (value != null)
                {
                    DateTime dt = (DateTime)value;
                    WelteraCtrl.Date = dt; //Local Client Picker value
                }
            }
        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraDateTimeField field = (WelteraDateTimeField)this.Field;
            if (field != null)
            {
                // The editor is written first, then a line break, then the validation message from
                // the base class.
                WelteraCtrl.RenderControl(output);
                output.Write("<br/>");
                base.RenderValidationMessage(output);
            }
        }

        /// <summary>
        /// ID of the date editor, shared by CreateChildControls and the FindControl lookup in
        /// OnPreRender.
        /// </summary>
        private readonly string ServerControl = "AZUxDateEdit";
    }
}
