<%@ Application Inherits="Libraries.Global" %>
