<%@ Page Inherits="Libraries.ReportViewCommon" %>
