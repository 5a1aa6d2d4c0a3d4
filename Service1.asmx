<%@ WebService Language="C#" Class="Transactions.Service1" %>
