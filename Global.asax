<%@ Application Inherits="Transactions.Global" %>
