// Stand-in for SharePoint's form functions that the product's choice controls call from their
// fill-in choice (WelteraDropDownControl, WelteraRadioButtonControl, WelteraCheckBoxControl), and
// the dialog that the LookupPlus add-new link opens (SP.UI.ModalDialog, with ASP.NET Ajax's
// Function.createDelegate), and only those. The host pages load it; example/start lays it out at
// /_layouts/15/.

// Chooses the option (radio button or check box) of that id.
function SetChoiceOption(id) {
    document.getElementById(id).checked = true;
}

// Moves the focus to the control of that id.
function SetFocusOnControl(id) {
    document.getElementById(id).focus();
}

// The fill-in text box (textId) is reached by the tab key only while its check box (boxId) is ticked.
function ChangeFillinTextTabindex(textId, boxId) {
    document.getElementById(textId).tabIndex = document.getElementById(boxId).checked ? 0 : -1;
}

// Binds a function to an instance.
Function.createDelegate = function (instance, method) {
    return function () { return method.apply(instance, arguments); };
};

// A dialog: a Close button and the page of options.url (with IsDlg=1) in a frame over this page. The page in it ends
// the dialog with window.frameElement.commitPopup() (OK) or cancelPopup(); the dialog's Close
// button cancels. Then options.dialogReturnValueCallback(result) runs.
var SP = SP || {};
SP.UI = SP.UI || {};
SP.UI.DialogResult = { cancel: 0, OK: 1 };
SP.UI.$create_DialogOptions = function () { return {}; };
SP.UI.ModalDialog = {
    showModalDialog: function (options) {
        var box = document.createElement('div'), frame = document.createElement('iframe'), close = document.createElement('button');
        box.style.cssText = 'position:fixed;left:0;top:0;right:0;bottom:0;background:rgba(0,0,0,0.4);z-index:1000';
        frame.style.cssText = 'display:block;margin:0 auto;background:#fff;border:0;width:' + (options.width || 600) + 'px;height:' + (options.height || 400) + 'px';
        frame.src = options.url + (options.url.indexOf('?') < 0 ? '?' : '&') + 'IsDlg=1';
        close.type = 'button';
        close.textContent = 'Close';
        close.style.cssText = 'display:block;margin:4px auto';
        function end(result) {
            document.body.removeChild(box);
            if (options.dialogReturnValueCallback) options.dialogReturnValueCallback(result, null);
        }
        frame.commitPopup = function () { end(SP.UI.DialogResult.OK); };
        frame.cancelPopup = function () { end(SP.UI.DialogResult.cancel); };
        close.onclick = frame.cancelPopup;
        box.appendChild(close);
        box.appendChild(frame);
        document.body.appendChild(box);
    }
};
