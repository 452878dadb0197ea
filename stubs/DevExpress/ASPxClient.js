// Stand-in for DevExpress's client-side objects, with the members the product's scripts call.
// Each control (check box, button, hyperlink, grid lookup) writes a call to Create after its
// markup: a global object named by its ClientInstanceName or client ID, its client-side event
// handlers called with that object as s. The controls load this script from the DevExpress.Web
// assembly (WebResource.axd).
var ASPxClientControl = (function () {
    function Event() { this.handlers = []; }
    Event.prototype.AddHandler = function (handler) { this.handlers.push(handler); };
    Event.prototype.Fire = function (s) { for (var i = 0; i < this.handlers.length; i++) this.handlers[i](s, {}); };

    function on(element, type, event, s) { element.addEventListener(type, function () { event.Fire(s); }); }

    function CheckBox(element) {
        this.element = element;
        this.CheckedChanged = new Event();
        on(element, 'change', this.CheckedChanged, this);
    }
    CheckBox.prototype.GetChecked = function () { return this.element.checked; };

    function Clickable(element) {
        this.Click = new Event();
        on(element, 'click', this.Click, this);
    }

    // A lookup's grid: its rows are those with a focus or selection input, named after the grid's hidden input.
    function GridView(element, keyFieldName) {
        this.element = element;
        this.keyFieldName = keyFieldName;
    }
    GridView.prototype.inputName = function () { return this.element.querySelector('input[type=hidden]').name; };
    GridView.prototype.rows = function () {
        var name = this.inputName();
        return Array.prototype.filter.call(this.element.querySelectorAll('tr'), function (row) { return row.querySelector('input[name^="' + name + '$"]'); });
    };
    GridView.prototype.checkedRows = function (suffix) {
        var name = this.inputName() + suffix;
        return this.rows().filter(function (row) { return row.querySelector('input[name="' + name + '"]:checked'); });
    };
    GridView.prototype.GetFocusedRowIndex = function () {
        var focused = this.checkedRows('$F');
        return focused.length ? this.rows().indexOf(focused[0]) : -1;
    };
    // The client knows a row's key only (its inputs' value).
    GridView.prototype.GetRowValues = function (index, fieldNames, onValues) {
        if (fieldNames != this.keyFieldName) throw new Error('GetRowValues knows the key field ' + this.keyFieldName + ' only');
        onValues(this.rows()[index].querySelector('input').value);
    };
    // Posts the form back to the grid with the argument; the grid and the page's state fields come back from the answer.
    GridView.prototype.PerformCallback = function (argument) {
        var element = this.element, form = element.closest('form'), data = new URLSearchParams(new FormData(form));
        data.set('__EVENTTARGET', this.inputName());
        data.set('__EVENTARGUMENT', argument);
        fetch(form.action, { method: 'POST', body: data }).then(function (response) { return response.text(); }).then(function (html) {
            var page = new DOMParser().parseFromString(html, 'text/html');
            element.innerHTML = page.getElementById(element.id).innerHTML;
            Array.prototype.forEach.call(form.querySelectorAll('input[type=hidden][name^="__"]'), function (input) {
                var answered = page.getElementsByName(input.name)[0];
                if (answered) input.value = answered.value;
            });
            Array.prototype.forEach.call(element.getElementsByTagName('script'), function (script) { (0, eval)(script.text); });
        });
    };

    // The editor (element: the text input id_I, the drop-down button id_B-1) and its drop-down (id_DDD) holding the grid.
    function GridLookup(element, settings) {
        var s = this;
        this.settings = settings;
        this.keyFieldName = settings.keyFieldName;
        this.input = document.getElementById(element.id + '_I');
        this.dropDown = document.getElementById(element.id + '_DDD');
        this.GotFocus = new Event();
        this.ValueChanged = new Event();
        on(this.input, 'focus', this.GotFocus, this);
        document.getElementById(element.id + '_B-1').addEventListener('click', function () { s.ShowDropDown(); });
        this.dropDown.addEventListener('change', function (e) {
            if (e.target.name != s.GetGridView().inputName() + (settings.multiple ? '$S' : '$F')) return;
            s.ConfirmCurrentSelection();
            if (!settings.multiple) s.HideDropDown();
            s.ValueChanged.Fire(s);
        });
    }
    GridLookup.prototype.GetGridView = function () { return new GridView(this.dropDown.firstElementChild, this.keyFieldName); };
    GridLookup.prototype.ShowDropDown = function () { this.dropDown.style.display = ''; };
    GridLookup.prototype.HideDropDown = function () { this.dropDown.style.display = 'none'; };
    // The text box shows the focused row, or the selected rows: the format over the row's data cells.
    GridLookup.prototype.ConfirmCurrentSelection = function () {
        var format = this.settings.textFormatString;
        this.input.value = this.GetGridView().checkedRows(this.settings.multiple ? '$S' : '$F').map(function (row) {
            var cells = Array.prototype.filter.call(row.cells, function (cell) { return !cell.querySelector('input'); });
            return format.replace(/\{(\d+)\}/g, function (field, i) { return cells[i] ? cells[i].textContent : ''; });
        }).join(this.settings.separator);
    };

    var kinds = { CheckBox: CheckBox, Button: Clickable, HyperLink: Clickable, GridLookup: GridLookup };

    return {
        // Makes the object; Init is raised once the page has loaded (at once when it has).
        Create: function (kind, name, id, handlers, settings) {
            var s = new kinds[kind](document.getElementById(id), settings);
            s.name = name;
            s.Init = new Event();
            for (var event in handlers) s[event].AddHandler(handlers[event]);
            window[name] = s;
            var init = function () { s.Init.Fire(s); };
            if (document.readyState == 'loading') document.addEventListener('DOMContentLoaded', init);
            else init();
        }
    };
})();
