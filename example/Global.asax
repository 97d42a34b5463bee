<%@ Application Inherits="Zalrivel.Example.Global" %>
