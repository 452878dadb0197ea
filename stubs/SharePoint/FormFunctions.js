// Stand-in for SharePoint's form functions that the product's choice controls call from their
// fill-in choice (WelteraDropDownControl, WelteraRadioButtonControl, WelteraCheckBoxControl), and
// only those. The host pages load it; example/start lays it out at /_layouts/15/.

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
