<%@ Control Language="C#" Inherits="Control_TitleControl" %>
<h2 class="title"><%= HttpUtility.HtmlEncode(Title) %></h2>
