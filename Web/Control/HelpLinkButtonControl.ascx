<%@ Control Language="C#" Inherits="Control_HelpLinkButtonControl" %>
<asp:PlaceHolder ID="HelpLinkButton" runat="server"><a class="help" href="<%= helpUrl %>" target="_blank">도움말</a></asp:PlaceHolder>
