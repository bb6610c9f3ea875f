<%@ Page Inherits="Libraries.ReportDataCommon" %>
