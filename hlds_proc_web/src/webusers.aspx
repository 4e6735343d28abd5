<%@ Page language="c#" Codebehind="webusers.aspx.cs" AutoEventWireup="false" Inherits="hlds_proc_web.webusers" %>
<html>
<body>
	<form id="Form1" method="post" runat="server">
		<asp:Label id="lblPageHelp" runat="server"></asp:Label>
		<div id="DIV1" runat="server">
			Users:<br><asp:ListBox id="lstUsers" runat="server" Rows="8"></asp:ListBox><br>
			Name: <asp:TextBox id="txtUserName" runat="server"></asp:TextBox>
			Password: <asp:TextBox id="txtPassword" runat="server" TextMode="Password"></asp:TextBox>
			<asp:Button id="Button2" runat="server" Text="Add user"></asp:Button>
			<asp:Button id="Button1" runat="server" Text="Delete user"></asp:Button><br>
			Servers:<br><asp:ListBox id="lstServers" runat="server" Rows="8"></asp:ListBox><br>
			<asp:CheckBoxList id="chkOptions" runat="server">
				<asp:ListItem Value="2">Edit server properties</asp:ListItem>
				<asp:ListItem Value="32">Add servers</asp:ListItem>
				<asp:ListItem Value="64">Manage web users</asp:ListItem>
			</asp:CheckBoxList>
			<asp:Button id="Button4" runat="server" Text="Get permissions"></asp:Button>
			<asp:Button id="btnSavePerm" runat="server" Text="Save permissions"></asp:Button><br>
			<asp:Label id="lblInvalid" runat="server" ForeColor="Red" Visible="False"></asp:Label>
		</div>
		<a href="serverlist.aspx">Server list</a>
	</form>
</body>
</html>
