<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.WarningBar, TalleNo" %>
<div class="ms-status-yellow"><%= IsOkMessage() %></div>
