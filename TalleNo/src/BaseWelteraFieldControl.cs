/*
 * Provides abstract SharePoint field controls that edit values through a DevExpress editor, plus a
 * concrete single-line text control. BaseWelteraFieldControl holds the shared WelteraEdit editor.
 * A subclass creates the editor and then calls the base CreateChildControls, which copies the
 * field's read-only, hidden, title and required settings onto it. Value reads and writes go
 * through the virtual GetFieldControlValue and SetFieldControlValue hooks, and the Validate_*
 * helpers record failures on the editor through SetError. BaseWelteraTextFieldControl exposes the
 * editor value as Text and rewrites decimal input as invariant text. WelteraTextFieldControl
 * builds an ASPxTextBox from the field's settings, and BaseWelteraDoubleFieldControl parses Text
 * as a double and checks the SPFieldNumber range.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web;
using CalsaVio.Core;
using System.Web;

namespace TalleNo
{
    #region Base control de fieldtype
    /// <summary>
    /// Base for editor-backed field controls. WelteraEdit stays null until a subclass assigns it,
    /// so several members check it for null, while the get and set hooks rely on the subclass
    /// having created it.
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal), AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal), SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true), SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true) ]
    public abstract class BaseWelteraFieldControl : BaseFieldControl
    {
        protected ASPxEdit WelteraEdit;
        protected object defaultValue = null;

        protected BaseWelteraFieldControl()
        {
        }

        /// <summary>
        /// Copies the field's read-only flag, hidden flag and title onto the editor, then sets up
        /// validation and registers the shared stylesheet; the stylesheet is registered even when
        /// no editor exists, as in display mode.
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // The base call runs first so Field is available; subclasses assign WelteraEdit
            // before calling into this method.
            base.CreateChildControls();
            if (WelteraEdit != null)
            {
                WelteraEdit.ReadOnly = Field.ReadOnlyField;
                WelteraEdit.Visible = !Field.Hidden;
                // SPHttpUtility.NoEncode passes the title through without HTML-encoding it.
                WelteraEdit.ToolTip = SPHttpUtility.NoEncode(Field.Title);
            }
            initValidation();
            Microsoft.SharePoint.WebControls.CssRegistration.Register
                    ("/_layouts/15/styles/weltera-point.css", false);
        }

        /// <summary>
        /// Builds a new Global on each call and passes it the full URL of the current request, so
        /// it needs a live HttpContext.
        /// </summary>
        protected bool VisibleLicense() {
            Global myGlobal = new Global();
            return myGlobal.IsLicencedByUrl(HttpContext.Current.Request.Url.ToString(), 4);
        }
        
        /// <summary>
        /// Both accessors call EnsureChildControls first, so the editor exists before the virtual
        /// hooks touch it; subclasses change conversion by overriding the hooks or Value itself.
        /// </summary>
        public override object Value
        {
            get
            {
                base.EnsureChildControls();
                return this.GetFieldControlValue();
            }
            set
            {
                base.EnsureChildControls();
                this.SetFieldControlValue(value);
            }
        }

        /// <summary>
        /// Looks up a non-public instance method named NextFieldName on the BaseWelteraFieldControl
        /// type through reflection and calls it with no arguments; a null result is returned as an
        /// empty string.
        /// </summary>
        internal string GetContextNextFieldName()
        {
            Type type = typeof(BaseWelteraFieldControl);
            MethodInfo method = type.GetMethod("NextFieldName", BindingFlags.NonPublic | BindingFlags.Instance);
            object value = method.Invoke(this, new object[0]);
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString();      
        }
        
        /// <summary>
        /// Calls the same reflected NextFieldName method, passing the value as its single argument.
        /// </summary>
        internal void SetContextNextFieldName(string value)
        {            
            Type type = typeof(BaseWelteraFieldControl);
            MethodInfo method = type.GetMethod("NextFieldName", BindingFlags.NonPublic | BindingFlags.Instance);            
            method.Invoke(this, new object[] { value });
        }

        protected string ContextNextFieldName
        {
            get
            {
                return this.GetContextNextFieldName();
            }
            set
            {
                this.SetContextNextFieldName(value);
            }
        }

        /// <summary>
        /// Language identifier of the web that owns the control's field collection.
        /// </summary>
        protected uint lcid
        {
            get
            {
                return base.Fields.Web.Language;
            }
        }

        /// <summary>
        /// Writes straight to WelteraEdit without a null check, so an editor must exist once
        /// EnsureChildControls has run.
        /// </summary>
        protected virtual void SetFieldControlValue(object value)
        {
            this.WelteraEdit.Value = value;
        }
        
        protected virtual object GetFieldControlValue()
        {
            return this.WelteraEdit.Value;
        }        
        /// <summary>
        /// Field controls registered in the form context of the current item.
        /// </summary>
        protected ArrayList FieldControlCollection
        {
            get
            {
                return base.ItemContext.FormContext.FieldControlCollection;
            }
        }
        /// <summary>
        /// Does nothing at design time; otherwise it makes sure the editor is built before moving
        /// focus to it.
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel=true)]
        public override void Focus()
        {
            if (!base.InDesign)
            {
                base.EnsureChildControls();
                if (WelteraEdit != null)
                {
                    WelteraEdit.Focus();
                }
            }
        }

        /// <summary>
        /// Mirrors the field's Required flag in the editor's own required rule, with text built
        /// from the title: a field titled Amount gives "Amount is required". The editor checks
        /// itself when focus leaves it, takes focus back on error and shows the error as an image
        /// with a tooltip on its right.
        /// </summary>
        public virtual void initValidation() {
            if (WelteraEdit != null)
            {
                WelteraEdit.ValidationSettings.RequiredField.IsRequired = Field.Required;
                WelteraEdit.ValidationSettings.RequiredField.ErrorText = Field.Title + " is required";
                WelteraEdit.ValidationSettings.SetFocusOnError = true;
                WelteraEdit.ValidationSettings.ValidateOnLeave = true;
                WelteraEdit.ValidationSettings.ErrorDisplayMode = ErrorDisplayMode.ImageWithTooltip;
                WelteraEdit.ValidationSettings.ErrorTextPosition = DevExpress.Web.ASPxClasses.ErrorTextPosition.Right;
            }
        }
        
        /// <summary>
        /// Runs only outside display mode, when an editor exists and no earlier check has failed.
        /// It clears ErrorMessage, fails a required field whose Value is null or empty text, and
        /// then runs the editor's own validation. Either failure sets IsValid to false, and neither
        /// step sets it back to true.
        /// </summary>
        public override void Validate() {
            if (this.ControlMode != SPControlMode.Display && this.IsValid && this.WelteraEdit != null)
            {
                ErrorMessage = "";
                if (Field.Required)
                {
                    if (Value == null || Value.ToString().Length == 0)
                    {
                        IsValid = false;
                    }
                }
                WelteraEdit.Validate();
                if (!WelteraEdit.IsValid)
                {
                    IsValid = false;
                }
            }
        }

        /// <summary>
        /// Reading Value goes through EnsureChildControls and GetFieldControlValue on each use;
        /// null becomes an empty string.
        /// </summary>
        private string strValue
        {
            get
            {
                if (Value != null)
                {
                    return Value.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty text does nothing, so a passing rule leaves IsValid as it was. Non-empty text
        /// becomes the editor's error text and marks the control invalid; without an editor nothing
        /// is recorded.
        /// </summary>
        private void SetError(string ErrorText)
        {
            if (WelteraEdit != null)
            {
                if (ErrorText.Length > 0)
                {
                    // Sets the error text onto the Weltera.
                    WelteraEdit.ValidationSettings.ErrorText = ErrorText;

                    IsValid = false;
                }
            }
        }

        /// <summary>
        /// A case-insensitive match on the keyword "register" swaps in a fixed mask; any other text
        /// is returned unchanged and used as the editor mask.
        /// </summary>
        protected virtual string GetMask(string Mask) {
            if (Mask.ToLower()=="register") {
                Mask = "LL########";
            }
            return Mask;
        }

        /// <summary>
        /// The keywords email, e-mail, phone and url, in any letter case, map to built-in patterns,
        /// so "Phone" yields the pattern of digits, commas, dashes, plus signs, brackets and
        /// spaces. Any other text is returned as is and used as the pattern.
        /// </summary>
        protected virtual string GetRegex(string Regex) {
            if (Regex.ToLower() == "email" || Regex.ToLower() == "e-mail") {
                Regex = "\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*";
            } else if (Regex.ToLower() == "phone") {
                Regex = "([0-9]|[,]|[-]|[+]|[)]|[(]|[ ])+";
            } else if (Regex.ToLower()== "url") {
                Regex = "http(s)?://([\\w-]+\\.)+[\\w-]+(/[\\w- ./?%&=]*)?";
            }
            return Regex;
        }

        /// <summary>
        /// Checks the trimmed text against the given substring with String.Contains, which is
        /// case-sensitive; a null argument makes Contains throw, and the catch records an error.
        /// </summary>
        public void Validate_ContainsRule(string contain)
        {
            try
            {
                if (!strValue.Trim().Contains(contain))
                {
                    SetError("Cannot found '" + contain + "'");
                }
                else {
                    SetError("");
                }
            }
            catch
            {
                SetError("Cannot convert to Decimal");
            }
        }

        /// <summary>
        /// Fails when the value is empty or equals the text the editor shows when nothing is
        /// chosen; for example, with nullText "(none)" a value of "(none)" fails.
        /// </summary>
        public void Validate_SelectRule(string nullText)
        {
            try
            {
                if (string.IsNullOrEmpty(strValue) || strValue == nullText)
                {
                    SetError("Please choose a value");
                }
                else
                {
                    SetError("");
                }
            }
            catch
            {
                SetError("Cannot get selected value");
            }
        }

        /// <summary>
        /// Any exception raised while reading Value is reported with its own message.
        /// </summary>
        public void Validate_EmptyStringRule()
        {
            // Verify that the user entered something.
            try
            {
                if (string.IsNullOrEmpty(strValue))
                {
                    SetError("This field can't be empty");
                }
                else {
                    SetError("");
                }
            }
            catch (Exception ex)
            {
                SetError(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Empty text counts as 0, so with min 5 an empty field fails. Otherwise Value goes through
        /// Convert.ToDecimal, and text that does not convert lands in the catch. Only values
        /// strictly below min fail: with min 5, "3" gives "Please enter a greater value than 5" and
        /// "5" passes.
        /// </summary>
        public void Validate_LessThanMinRule(decimal min)
        {
            // Verify that the user entered a number.
            try
            {
                decimal value;
                if (string.IsNullOrEmpty(strValue))
                {
                    value = Convert.ToDecimal(0);
                }
                else {
                    value = Convert.ToDecimal(Value);
                }
                if (value < min)
                {
                    SetError("Please enter a greater value than " + min);
                }
                else
                {
                    SetError("");
                }
            }
            catch
            {
                SetError("Cannot convert to Decimal");
            }
        }

        /// <summary>
        /// Works like the minimum rule: empty text counts as 0, and only values strictly above max
        /// fail, so with max 10, "10" passes and "11" fails.
        /// </summary>
        public void Validate_LessThanMaxRule(decimal max)
        {
            try
            {
                decimal value;
                if (string.IsNullOrEmpty(strValue))
                {
                    value = Convert.ToDecimal(0);
                }
                else {
                    value = Convert.ToDecimal(Value);
                }
                if (value > max)
                {
                    SetError("lease enter a value less than " + max);
                }
                else {
                    SetError("");
                }
            }
            catch
            {
                SetError("Cannot convert to Decimal");
            }
        }

        /// <summary>
        /// The minimum is checked first, so a value below min reports only the minimum message.
        /// With min 1 and max 10, 0 fails low, 11 fails high, and 1 and 10 pass. Empty text counts
        /// as 0 and fails whenever min is above 0.
        /// </summary>
        public void Validate_BetweenMinAndMaxRule(decimal min, decimal max)
        {
            // Verify that the user entered a number.
            try
            {
                decimal value;
                if (string.IsNullOrEmpty(strValue))
                {
                    value = Convert.ToDecimal(0);
                }
                else {
                    value = Convert.ToDecimal(Value);
                }
                if (value < min)
                {
                    SetError("Please enter a greater value than " + min);
                }
                else if (value > max)
                {                    
                    SetError("Please enter a value less than " + max);
                }
                else {
                    SetError("");
                }
            }
            catch
            {
                SetError("Cannot convert to Decimal");
            }
        }

        /// <summary>
        /// Convert.ToDecimal throws OverflowException for NaN, infinities and magnitudes beyond the
        /// decimal range; all of those return Default.
        /// </summary>
        public decimal DoubleToDecimal(decimal Default, double value)
        {
            decimal d = 0;
            try
            {
                d = Convert.ToDecimal(value);
            }
            catch
            {
                d = Default;
            }
            return d;
        }

        /// <summary>
        /// Adds "weltera-input" once; if the class is null, the result is "ms-input" alone.
        /// </summary>
        public override string CssClass
        {
            get
            {
                if (base.CssClass == null)
                {
                    return "ms-input";
                }
                else {
                    // IndexOf is a substring test, so any existing class text containing
                    // "weltera-input" counts as already present.
                    if (base.CssClass.IndexOf("weltera-input")!=-1)
                    {
                        return base.CssClass;                        
                    }
                    return base.CssClass + " weltera-input";
                }
            }
            set
            {
                base.CssClass = value;
            }
        }
    }
    #endregion
    #region Text Control Create
    /// <summary>
    /// Custom SharePoint Field Control, inherits from BaseWelteraTextFieldControl
    /// </summary>
    public abstract class BaseWelteraTextFieldControl : BaseWelteraFieldControl
    {
        /// <summary>
        /// Cached once computed; setting it to null makes the next read compute it again.
        /// </summary>
        private string m_cssClass;
        private RequiredFieldValidator m_validator; // no used
        private bool m_handleTextField = true;

        protected BaseWelteraTextFieldControl()
        {
        }

        /// <summary>
        /// Create child controls based used as basis for FieldControll
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        /// <summary>
        /// Initialize pre render
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void OnPreRender(EventArgs e)
        {
            // On the first load of a new-item form, fills the Title field from the Title
            // query-string parameter, so ?Title=Invoice puts Invoice in the box; postbacks keep
            // what the user typed.
            base.OnPreRender(e);
            if (!base.Page.IsPostBack && this.ControlMode == SPControlMode.New && string.Compare(this.Field.InternalName, "Title", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                string parameter = this.Context.Request.QueryString.Get("Title");
                if (!string.IsNullOrEmpty(parameter))
                {
                    this.Value = parameter;
                }
            }
        }

        /// <summary>
        /// Gets or sets the CSS class to be applied to the rendered control
        /// </summary>
        public override string CssClass
        {
            get
            {
                // Chosen on first read from DisplaySize and inline edit mode, then cached, so
                // later DisplaySize changes have no effect until the class is set to null.
                if (this.m_cssClass == null)
                {
                    if (this.DisplaySize > 0 || this.IsInInlineEditMode)
                    {
                        this.m_cssClass = "ms-input";
                    }
                    else
                    {
                        this.m_cssClass = "ms-long";
                    }
                }
                return this.m_cssClass;
            }
            set
            {
                this.m_cssClass = value;
            }
        }

        public bool HandleTextField
        {
            get
            {
                return this.m_handleTextField;
            }
            set
            {
                this.m_handleTextField = value;
            }
        }

        internal RequiredFieldValidator RequiredFieldValidator
        {
            get
            {
                return this.m_validator;
            }
        }

        /// <summary>
        /// Gets or sets the field's text
        /// </summary>
        public virtual string Text
        {
            // Returns null, not an empty string, when there is no editor or the editor value is
            // null.
            get
            {
                base.EnsureChildControls();

                string text = null;
                if (WelteraEdit != null && WelteraEdit.Value != null)
                {
                    text = WelteraEdit.Value.ToString();
                }

                return text;
            }
            // Ignored when no editor exists, as in display mode.
            set
            {
                base.EnsureChildControls();
                if (WelteraEdit != null)
                {
                    WelteraEdit.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current value of the field that the control represents
        /// </summary>
        public override object Value
        {
            // Compares GetType exactly, so only SPFieldDecimal itself is converted, and subclasses
            // are not. Text typed in the current culture is parsed and rewritten in invariant
            // form: under a Spanish culture, "1.234,5" becomes "1234.5". Text that does not parse
            // makes Convert.ToDecimal throw, and other field types return Text unchanged.
            get
            {
                if (base.Field != null && base.Field.GetType() == typeof(SPFieldDecimal))
                {   // Address culture problems: ES Vs. US
                    string nText = this.Text;
                    if (!string.IsNullOrEmpty(nText))
                    {
                        return Convert.ToDecimal(nText, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
                    }
                }
                return this.Text;
            }
            // The field formats the value for editing before it reaches the editor; with no Field
            // the assignment is dropped.
            set
            {
                if (base.Field != null)
                {
                    this.Text = base.Field.GetFieldValueForEdit(value);
                }
            }
        }
    }

    /// <summary>
    /// Single-line text control that builds an ASPxTextBox from the WelteraTextField's null text,
    /// mask, maximum length, error text, pattern keyword and text direction.
    /// </summary>
    [Guid("74dc7b61-344d-4ef3-949e-7333e21e6903")]
    public class WelteraTextFieldControl : BaseWelteraTextFieldControl
    {
        public WelteraTextFieldControl()
        {
        }
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // If the value is cached, or in display mode, only the base controls are built and
            // WelteraEdit stays null, so later null checks skip the editor.
            if (base.IsFieldValueCached)
            {
                base.CreateChildControls();
                return;
            }            
            // The direct cast throws InvalidCastException if the control is bound to a different
            // field type; only a null Field reaches the null check.
            WelteraTextField myField = (WelteraTextField)this.Field;
            if (myField != null)
            {
                // DisplayMode
                if (this.ControlMode == SPControlMode.Display)
                {
                    base.CreateChildControls();
                    return;
                }
                
                // Control Init
                WelteraEdit = new ASPxTextBox();
                // Propiedades Base
                base.CreateChildControls();
                
                // Clear Old Controls
                Controls.Clear();                
                // Controls were cleared just above, so the editor added at the end is the only
                // child; its fixed ID stays the same across postbacks.
                WelteraEdit.ID = "AZUxTextBox";
                WelteraEdit.TabIndex = base.TabIndex;
                // Goes through this class's CssClass override, which appends ms-spellcheck-true to
                // the inherited class, for example "ms-long ms-spellcheck-true".
                WelteraEdit.CssClass = CssClass;
                WelteraEdit.ToolTip = SPHttpUtility.NoEncode(myField.Title);
                // Propiedades Especificas
                if (!string.IsNullOrEmpty(myField.NullText)) {
                    // WelteraCtrl is the same editor cast to ASPxTextBox, which gives access to
                    // the text box settings.
                    WelteraCtrl.NullText = myField.NullText;
                }
                if (!string.IsNullOrEmpty(myField.Mask)) {
                    WelteraCtrl.MaskSettings.Mask = GetMask(myField.Mask);
                }
                // A MaxLength of zero or less leaves the editor's own limit in place.
                if (myField.MaxLength>0) {
                    WelteraCtrl.MaxLength = myField.MaxLength;
                }
                if (!string.IsNullOrEmpty(myField.ErrorText))                
                {
                    // The same text serves as the general error and as the pattern-mismatch error.
                    WelteraCtrl.ValidationSettings.ErrorText = myField.ErrorText;
                    WelteraCtrl.ValidationSettings.RegularExpression.ErrorText = myField.ErrorText;
                }
                if (!string.IsNullOrEmpty(myField.Regex))
                {
                    WelteraCtrl.ValidationSettings.RegularExpression.ValidationExpression = GetRegex(myField.Regex);
                }
                // An empty direction, or "none" in any letter case, leaves dir unset; any other
                // value is HTML-encoded into the dir attribute.
                if (!string.IsNullOrEmpty(myField.Direction) && !myField.Direction.Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    WelteraEdit.Attributes["dir"] = SPHttpUtility.HtmlEncode(myField.Direction);
                }
                
                // Add to Controles
                Controls.Add(WelteraEdit);                
            }
        }
        
        /// <summary>
        /// Repeats the display-mode and IsValid checks that the base also makes, then defers to it.
        /// </summary>
        public override void Validate()
        {
            if (this.ControlMode != SPControlMode.Display)
            {
                if (base.IsValid)
                {
                    // Base Validate
                    base.Validate();
                }
            }
        }

        /// <summary>
        /// The cast throws if WelteraEdit holds another editor type, and yields null while it is
        /// unset.
        /// </summary>
        private ASPxTextBox WelteraCtrl
        {
            get
            {
                return (ASPxTextBox)WelteraEdit;
            }
        }
        
        /// <summary>
        /// Appends ms-spellcheck-true once to the inherited class list, so "ms-input" becomes
        /// "ms-input ms-spellcheck-true".
        /// </summary>
        public override string CssClass
        {
            get
            {
                if (base.CssClass == null)
                {
                    return "ms-spellcheck-true";
                }
                else {
                    if (base.CssClass.IndexOf("ms-spellcheck-true") != -1)
                    {
                        return base.CssClass;
                    }
                    return base.CssClass + " ms-spellcheck-true";                    
                }
            }
            set
            {
                base.CssClass = value;
            }
        }
                
        /// <summary>
        /// Replaces the base input rendering with the editor, a line break and the validation
        /// message; nothing is written when Field is null.
        /// </summary>
        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraTextField myField = (WelteraTextField)this.Field;
            if (myField != null)
            {
                WelteraCtrl.RenderControl(output);
                output.Write("<br/>");
                base.RenderValidationMessage(output);
                
            }
        }
    }
#endregion
    #region Double Control Create
    /// <summary>
    /// Base for number controls: Value is the double parsed from Text, and Validate adds the
    /// SPFieldNumber minimum and maximum check.
    /// </summary>
    public abstract class BaseWelteraDoubleFieldControl : BaseWelteraTextFieldControl
    {
        private string m_cssClass;

        protected BaseWelteraDoubleFieldControl()
        {
        }

        /// <summary>
        /// NumberStyles.Any with the thread culture accepts group separators, currency symbols and
        /// parentheses, so "1,234.5" under an English culture gives 1234.5. Bad text throws
        /// FormatException and out-of-range text throws OverflowException, and callers catch both.
        /// </summary>
        protected virtual double ParseValue()
        {
            return double.Parse(this.Text, NumberStyles.Any, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// The range check runs only when the base checks pass, so a required-field failure is not
        /// joined by a range message. The direct cast needs the field to be an SPFieldNumber.
        /// </summary>
        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Validate()
        {
            if (this.ControlMode != SPControlMode.Display)
            {
                if (base.IsValid)
                {
                    // Base Validate
                    base.Validate();

                    // Specific Validations:
                    SPFieldNumber field = (SPFieldNumber)this.Field;
                    double minValue = field.MinimumValue;
                    double maxValue = field.MaximumValue;
                    this.ValidateNumber(minValue, maxValue);
                }
            }
        }

        /// <summary>
        /// Keeps an earlier failure, such as a required value left empty. Empty text passes.
        /// </summary>
        protected void ValidateNumber(double minValue, double maxValue)
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                double value;
                try
                {
                    value = this.ParseValue();
                }
                catch (FormatException)
                {
                    // A parse failure sets a SharePoint resource message and returns before any
                    // range check.
                    base.IsValid = false;
                    base.ErrorMessage = SPResource.GetString("NumberIncorrectFormat");
                    return;
                }
                catch (OverflowException)
                {
                    base.IsValid = false;
                    base.ErrorMessage = SPResource.GetString("NumberFieldValueOverflow");
                    return;
                }
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                SPFieldNumber field = (SPFieldNumber)this.Field;
                // double.MinValue and double.MaxValue mark an unset bound. With only min set, -1
                // fails against min 0 with the greater-than message; with only max set, only
                // values above max fail; with neither set, nothing is checked.
                if (minValue == double.MinValue || maxValue == double.MaxValue)
                {
                    if (minValue != double.MinValue)
                    {
                        if (value < minValue)
                        {
                            base.ErrorMessage = SPResource.GetString("NumberFieldGreaterRangeError", new object[]
				            {
					            SPFieldNumber.GetFieldValueAsHtml(minValue, currentCulture, false, field.DisplayFormat)
				            });
                            base.IsValid = false;
                            return;
                        }
                    }
                    else if (maxValue != double.MaxValue && value > maxValue)
                    {
                        base.ErrorMessage = SPResource.GetString("NumberFieldLessRangeError", new object[]
				        {
					        SPFieldNumber.GetFieldValueAsHtml(maxValue, currentCulture, false, field.DisplayFormat)
				        });
                        base.IsValid = false;
                        return;
                    }
                }
                else if (value < minValue || value > maxValue)
                {
                    // With both bounds set they are inclusive: with 1 and 10, both 1 and 10 pass.
                    // The bounds are shown in the field's display format and the current culture.
                    base.ErrorMessage = SPResource.GetString("NumberFieldRangeError", new object[]
			        {
				        SPFieldNumber.GetFieldValueAsHtml(minValue, currentCulture, false, field.DisplayFormat),
				        SPFieldNumber.GetFieldValueAsHtml(maxValue, currentCulture, false, field.DisplayFormat)
			        });
                    base.IsValid = false;
                }
            }
        }

        // Propiedades
        public override string CssClass
        {
            // Defaults to ms-input whatever the display size, unlike the text base, which may
            // choose ms-long.
            get
            {
                if (this.m_cssClass == null)
                {
                    this.m_cssClass = "ms-input";
                }
                return this.m_cssClass;
            }
            set
            {
                this.m_cssClass = value;
            }
        }
        /// <summary>
        /// Returns a boxed double or null. Empty text and text that does not parse both give null;
        /// Validate parses again and reports the format error.
        /// </summary>
        public override object Value
        {
            get
            {
                if (string.IsNullOrEmpty(this.Text))
                {
                    return null;
                }
                double result;
                try
                {
                    result = this.ParseValue();
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (OverflowException)
                {
                    return null;
                }
                return result;
            }
            // Assigning null is ignored and leaves the current text in place.
            set
            {
                if (value != null)
                {
                    SPFieldNumber field = (SPFieldNumber)this.Field;
                    if (field != null)
                    {
                        this.Text = field.GetFieldValueForEdit(value);
                    }
                }
            }
        }
    }

    #endregion
}
