// Stand-in for SharePoint Server's field controls and list form context: BaseFieldControl does
// SharePoint's part of a field control's life. Its ItemContext is SPContext.Current, whose list is
// the request's "List" query parameter (ID or title) or the list folder of its URL
// (.../Lists/<title>/...), whose item is the "ID" query parameter's (a new, unsaved item without one)
// and whose form mode follows the form page (NewForm.aspx, EditForm.aspx, DispForm.aspx) unless set.
// The control's Field is the list's field named FieldName, ItemFieldValue the item's value (stored
// text read through Field.GetFieldValue, put in the control when an edit form opens), ControlMode
// its own when set, else the form's.
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    /// <summary>A column type's settings editor, hosted by the field settings page.</summary>
    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }
        void InitializeWithField(SPField field);
        void OnSaveChange(SPField field, bool isNewField);
    }

    /// <summary>The state of a list item form: its mode and the field controls it holds.</summary>
    public partial class SPFormContext
    {
        public SPControlMode FormMode { get; set; }
        public ArrayList FieldControlCollection { get; } = new ArrayList();
    }

    public partial class SPControl : Control
    {
        /// <summary>The web of the request's SPContext.</summary>
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return context == null ? null : SPContext.Current.Web;
        }
    }

    public partial class TemplateContainer : Control, INamingContainer { }

    /// <summary>A control made of a template instantiated in its TemplateContainer.</summary>
    public partial class TemplateBasedControl : SPControl, INamingContainer
    {
        TemplateContainer container;

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate AlternateTemplate { get; set; }
        /// <summary>
        /// The ID of the rendering template to use (DefaultTemplateName when not set); ControlTemplate
        /// is Template as set, else that rendering template (RenderingTemplates.cs).
        /// </summary>
        public string TemplateName { get; set; }
        protected virtual string DefaultTemplateName { get { return null; } }

        protected virtual ITemplate ControlTemplate { get { return Template ?? SPControlTemplateManager.GetTemplateByName(TemplateName ?? DefaultTemplateName); } }

        public TemplateContainer TemplateContainer
        {
            get
            {
                EnsureChildControls();
                return container;
            }
        }

        /// <summary>The container joins the controls only with a template in it (so a subclass's own controls keep their places).</summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            container = new TemplateContainer();
            ITemplate template = ControlTemplate;
            if (template == null)
                return;
            template.InstantiateIn(container);
            Controls.Add(container);
        }
    }

    /// <summary>A field's control in a list item form (see the file's header).</summary>
    public partial class BaseFieldControl : TemplateBasedControl, IValidator
    {
        SPControlMode? controlMode;
        bool isValid = true;

        public string FieldName { get; set; }
        public SPContext ItemContext { get { return SPContext.Current; } }
        public SPWeb Web { get { return ItemContext == null ? null : ItemContext.Web; } }
        public SPList List { get { return ItemContext == null ? null : ItemContext.List; } }
        public Guid ListId { get { return List == null ? Guid.Empty : List.ID; } }
        public SPListItem ListItem { get { return ItemContext == null ? null : ItemContext.ListItem; } }
        public SPFieldCollection Fields { get { return List == null ? null : List.Fields; } }
        public SPField Field { get { return Fields == null || FieldName == null ? null : Fields.Named(FieldName); } }

        public virtual SPControlMode ControlMode
        {
            get { return controlMode ?? (ItemContext == null ? SPControlMode.Invalid : ItemContext.FormContext.FormMode); }
            set { controlMode = value; }
        }

        /// <summary>The item's value of the field (its stored text through Field.GetFieldValue); null without an item.</summary>
        public object ItemFieldValue
        {
            get
            {
                if (ListItem == null || Field == null)
                    return null;
                object value = ListItem[Field.InternalName];
                return value is string ? Field.GetFieldValue((string)value) : value;
            }
            set { ListItem[Field.InternalName] = value; }
        }

        /// <summary>The control's value; this base shows the item's value and takes none.</summary>
        public virtual object Value
        {
            get { return ItemFieldValue; }
            set { }
        }

        /// <summary>The stand-in renders each value afresh: none is cached.</summary>
        public bool IsFieldValueCached { get { return false; } }
        public bool CanCacheRenderedFieldValue { get; set; }
        public bool InDesign { get { return DesignMode; } }
        public bool IsInInlineEditMode { get; set; }
        /// <summary>The width of the input in characters; 0 leaves it to the style.</summary>
        public int DisplaySize { get; set; }
        public virtual string CssClass { get; set; }
        public short TabIndex { get; set; }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public string ErrorMessage { get; set; }

        /// <summary>A required field left empty is not valid.</summary>
        public virtual void Validate()
        {
            if (ControlMode == SPControlMode.Display || Field == null || !Field.Required)
                return;
            if (Value == null || Value.ToString().Length == 0)
            {
                IsValid = false;
                ErrorMessage = SPResource.GetString("MissingRequiredField");
            }
        }

        /// <summary>Writes the control's value into the item (the form's Save then updates the item).</summary>
        public void UpdateFieldValueInItem() { ItemFieldValue = Value; }

        /// <summary>Adds the control to its form's field controls (once).</summary>
        public void RegisterFieldControl()
        {
            if (ItemContext != null && !ItemContext.FormContext.FieldControlCollection.Contains(this))
                ItemContext.FormContext.FieldControlCollection.Add(this);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            RegisterFieldControl();
        }

        /// <summary>An edit form opens with the item's value in the control, a new form with the field's default ("[today]" for today).</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page != null && !Page.IsPostBack && ControlMode == SPControlMode.Edit && ItemFieldValue != null)
                Value = ItemFieldValue;
            else if (Page != null && !Page.IsPostBack && ControlMode == SPControlMode.New && Field != null && !string.IsNullOrEmpty(Field.DefaultValue))
                Value = string.Equals(Field.DefaultValue, "[today]", StringComparison.OrdinalIgnoreCase) ? DateTime.Today : Field.GetFieldValue(Field.DefaultValue);
        }

        protected override void Render(HtmlTextWriter output)
        {
            if (ControlMode == SPControlMode.Display)
                RenderFieldForDisplay(output);
            else
                RenderFieldForInput(output);
        }

        /// <summary>The controls of the template, then the validation message.</summary>
        protected virtual void RenderFieldForInput(HtmlTextWriter output)
        {
            RenderChildren(output);
            RenderValidationMessage(output);
        }

        /// <summary>The item's value as HTML.</summary>
        protected virtual void RenderFieldForDisplay(HtmlTextWriter output)
        {
            if (Field != null)
                output.Write(Field.GetFieldValueAsHtml(ItemFieldValue));
        }

        /// <summary>The error message, when the control is not valid.</summary>
        protected void RenderValidationMessage(HtmlTextWriter output)
        {
            if (!IsValid && !string.IsNullOrEmpty(ErrorMessage))
                output.Write("<span class=\"ms-formvalidation\" role=\"alert\">" + HttpUtility.HtmlEncode(ErrorMessage) + "</span>");
        }
    }

    /// <summary>A rich text note's control: a multi-line text box holding the HTML as typed.</summary>
    public partial class RichTextField : BaseFieldControl
    {
        System.Web.UI.WebControls.TextBox box;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (ControlMode == SPControlMode.Display)
                return;
            box = new System.Web.UI.WebControls.TextBox { ID = "TextField", TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine, Rows = 6 };
            Controls.Add(box);
        }

        public override object Value
        {
            get
            {
                EnsureChildControls();
                return box == null ? ItemFieldValue : box.Text;
            }
            set
            {
                EnsureChildControls();
                if (box != null)
                    box.Text = Convert.ToString(value);
            }
        }

        /// <summary>The HTML as stored.</summary>
        protected override void RenderFieldForDisplay(HtmlTextWriter output) { output.Write(Convert.ToString(ItemFieldValue)); }
    }

    /// <summary>A computed field's control: display only.</summary>
    public partial class ComputedField : BaseFieldControl { }

    /// <summary>An event's recurrence control (the stand-in's lists have no recurring events).</summary>
    public partial class RecurrenceField : BaseFieldControl { }

    public partial class RecurrenceDataControl : Control { }
}

namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        SPList list;
        SPListItem item;
        SPFormContext formContext;
        bool resolved;

        /// <summary>The list of the request (see FieldControls.cs), or null.</summary>
        public SPList List
        {
            get
            {
                Resolve();
                return list;
            }
        }

        /// <summary>The item of the request's "ID", or a new item of the list that its Update saves.</summary>
        public SPListItem ListItem
        {
            get
            {
                Resolve();
                if (item == null && list != null)
                    item = ItemId > 0 ? list.GetItemById(ItemId) : list.Items.Add();
                return item;
            }
        }

        internal int ItemId
        {
            get
            {
                int id;
                return int.TryParse(HttpContext.Current.Request.QueryString["ID"], out id) ? id : 0;
            }
        }

        /// <summary>The form's mode follows the form page's name; the host page may set it.</summary>
        public SPFormContext FormContext
        {
            get
            {
                if (formContext == null)
                {
                    formContext = new SPFormContext();
                    string page = Path.GetFileName(HttpContext.Current.Request.Path);
                    formContext.FormMode = page.Equals("NewForm.aspx", StringComparison.OrdinalIgnoreCase) ? SPControlMode.New
                        : page.Equals("EditForm.aspx", StringComparison.OrdinalIgnoreCase) ? SPControlMode.Edit
                        : page.Equals("DispForm.aspx", StringComparison.OrdinalIgnoreCase) ? SPControlMode.Display : SPControlMode.Invalid;
                }
                return formContext;
            }
        }

        public SPRegionalSettings RegionalSettings { get { return Web == null ? null : Web.RegionalSettings; } }

        void Resolve()
        {
            if (resolved || Web == null)
                return;
            resolved = true;
            HttpRequest request = HttpContext.Current.Request;
            string name = request.QueryString["List"];
            Guid id;
            if (!string.IsNullOrEmpty(name))
            {
                list = Guid.TryParse(name, out id) ? Web.Lists.Find(l => l.ID == id) : Web.Lists.TryGetList(name);
                return;
            }
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string folder = Web.ServerRelativeUrl.TrimEnd('/') + "/Lists/";
            if (path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                list = Web.Lists.TryGetList(path.Substring(folder.Length).Split('/')[0]);
        }
    }
}
