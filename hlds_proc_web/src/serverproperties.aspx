<%@ Page language="c#" Codebehind="serverproperties.aspx.cs" AutoEventWireup="false" Inherits="hlds_proc_web.serverproperties" %>
<html>
<body>
	<form id="Form1" method="post" runat="server">
		<h2><asp:Label id="lblServerName" runat="server"></asp:Label></h2>
		<asp:Label id="lblError" runat="server"></asp:Label><br>
		Name: <asp:TextBox id="txtServerName" runat="server" Enabled="False"></asp:TextBox><br>
		Server path: <asp:TextBox id="txtHLDSPath" runat="server"></asp:TextBox><br>
		Game directory: <asp:TextBox id="txtGameDir" runat="server"></asp:TextBox><br>
		<asp:CheckBox id="chkAutoStart" runat="server" Text="Start automatically"></asp:CheckBox><br>
		<asp:CheckBox id="chkAutoRestart" runat="server" Text="Restart automatically"></asp:CheckBox><br>
		<asp:CheckBox id="chkHandleGPF" runat="server" Text="Handle crashes"></asp:CheckBox><br>
		Start map: <asp:TextBox id="txtMap" runat="server"></asp:TextBox><br>
		RCON password: <asp:TextBox id="txtRconPass" runat="server"></asp:TextBox><br>
		Max players: <asp:ListBox id="lbMaxPlayers" runat="server" Rows="1"></asp:ListBox><br>
		Port: <asp:TextBox id="txtPort" runat="server"></asp:TextBox><br>
		<asp:CheckBox id="chkNoVAC" runat="server" Text="No VAC"></asp:CheckBox><br>
		<asp:CheckBox id="chkDevMode" runat="server" Text="Developer mode"></asp:CheckBox><br>
		<asp:CheckBox id="chkLogging" runat="server" Text="Logging"></asp:CheckBox><br>
		Priority: <asp:DropDownList id="ddlPriority" runat="server">
			<asp:ListItem Value="0">Low</asp:ListItem>
			<asp:ListItem Value="1">Normal</asp:ListItem>
			<asp:ListItem Value="2">High</asp:ListItem>
		</asp:DropDownList><br>
		Affinity: <asp:CheckBoxList id="cblAffinity" runat="server" RepeatDirection="Horizontal"></asp:CheckBoxList>
		Game DLL: <asp:TextBox id="txtGameDLL" runat="server"></asp:TextBox><br>
		<asp:CheckBox id="chkAutoUpdate" runat="server" Text="Update automatically"></asp:CheckBox><br>
		Update tool path: <asp:TextBox id="txtHLDSToolPath" runat="server"></asp:TextBox><br>
		Steam user: <asp:TextBox id="txtSteamUn" runat="server"></asp:TextBox><br>
		Steam password: <asp:TextBox id="txtSteamPass" runat="server" TextMode="Password"></asp:TextBox><br>
		<asp:CheckBox id="chkUseGlobal" runat="server" Text="Use the global update settings"></asp:CheckBox><br>
		Additional options: <asp:TextBox id="txtAddOptions" runat="server"></asp:TextBox><br>
		<asp:Button id="btnApply" runat="server" Text="Apply"></asp:Button>
		<asp:Button id="Button2" runat="server" Text="Cancel"></asp:Button>
	</form>
</body>
</html>
