<%-- Web-service replacement: the endpoint of the Deliveries service. --%>
<%@ WebService Class="Server.Deliveries, Server" %>
