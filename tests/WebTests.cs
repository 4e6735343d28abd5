/*
 * Exercises the web pages through a Browser helper against a Site fixture. It checks redirects and
 * page text, and it checks through Cmd that form posts reached the daemon. Setup creates servers
 * and grants bits directly through Cmd, so each page shows only what the daemon holds.
 */
using System;
using System.Collections.Generic;
using Xunit;
using static hlds_proc.tests.Daemon;

namespace hlds_proc.tests
{
	public class WebTests : IClassFixture<Site>
	{
		/// <summary>
		/// The constructor takes the fixture only so that xUnit creates and shares the Site;
		/// nothing is kept.
		/// </summary>
		public WebTests(Site site)
		{
		}

		[Fact]
		public void Login()
		{
			// A failed login stays on the login box with a message, and posting the right password
			// from there moves on to the server list.
			Browser b = Browser.Login("admin", "wrong");
			Assert.Equal("/loginbox.aspx", b.Url);
			Assert.Contains("Wrong user name or password.", b.Page);
			b.Post("btnLogin", "txtUserName", "admin", "txtPassword", "pw");
			Assert.Equal("/serverlist.aspx", b.Url);
		}

		[Fact]
		public void PagesNeedLogin()
		{
			foreach(string page in new string[] { "serverlist.aspx", "serverproperties.aspx", "webusers.aspx" })
			{
				// Each page gets a fresh Browser that has not logged in, and each one redirects to
				// the login box.
				Browser b = new Browser();
				b.Get(page);
				Assert.Equal("/loginbox.aspx", b.Url);
			}
		}

		[Fact]
		public void Banner()
		{
			Assert.Contains("<h1>", new Browser().Get("banner.aspx"));
		}

		[Fact]
		public void ServerListOpensServers()
		{
			Cmd("sys_setprops \"_new\" \"name\" \"alpha\" \"port\" \"1\"");
			// Bit 2 on alpha lets the logged-in user open its properties.
			Cmd("sys_setwebperm \"admin\" \"alpha\" \"2\"");
			Browser b = Browser.Login("admin", "pw");
			b.Post("btnProperties", "lstServers", "alpha");
			Assert.Equal("/serverproperties.aspx", b.Url);
			Assert.Contains("<span id=\"lblServerName\">alpha</span>", b.Page);
			b.Get("serverlist.aspx");
			// Coming back to the list keeps alpha selected.
			Assert.Equal("alpha", b.Form()["lstServers"]);
			b.Post("btnNew");
			Assert.Equal("/serverproperties.aspx", b.Url);
			Assert.Contains("New Server", b.Page);
		}

		[Fact]
		public void NewServer()
		{
			Browser b = Browser.Login("admin", "pw");
			b.Post("btnNew");
			// The daemon's int check rejects an empty port, so the page stays put and shows the
			// red error.
			b.Post("btnApply", "txtServerName", "beta", "txtPort", "");
			Assert.Contains("color:Red;\">One of the properties set was invalid.", b.Page);
			// The name typed in the earlier post is kept, because beta appears in the list once a
			// valid port is sent.
			b.Post("btnApply", "txtPort", "27016", "lbMaxPlayers", "12", "cblAffinity$1", null);
			Assert.Equal("/serverlist.aspx", b.Url);
			Assert.Contains("<option value=\"beta\">", b.Page);
			string props = Cmd("sys_getprops \"beta\"");
			Assert.Contains("|port|27016|", props);
			Assert.Contains("|max_players|12|", props);
			Assert.Contains("|affinity|1|", props);
		}

		[Fact]
		public void ServerProperties()
		{
			// gamma sets many fields so the form's loading can be checked, while delta sets only
			// the tool path and the steam user.
			Cmd("sys_setprops \"_new\" \"name\" \"gamma\" \"port\" \"1\" \"auto_start\" \"1\" \"max_players\" \"16\" \"priority\" \"2\" "
				+ "\"affinity\" \"2\" \"auto_update\" \"1\" \"hlds_tool_path\" \"/t\"");
			Cmd("sys_setprops \"_new\" \"name\" \"delta\" \"port\" \"1\" \"hlds_tool_path\" \"/t\" \"steam_un\" \"u\"");
			Cmd("sys_setwebperm \"admin\" \"gamma\" \"2\"");
			Cmd("sys_setwebperm \"admin\" \"delta\" \"2\"");
			Browser b = Browser.Login("admin", "pw");
			b.Post("btnProperties", "lstServers", "delta");
			// Applying with no edits must write back the loaded fields, so delta keeps its tool
			// path and steam user.
			b.Post("btnApply");
			Assert.Contains("|hlds_tool_path|/t|steam_un|u|", Cmd("sys_getprops \"delta\""));

			b.Get("serverlist.aspx");
			b.Post("btnProperties", "lstServers", "gamma");
			Dictionary<string, string> form = b.Form();
			Assert.True(form.ContainsKey("chkAutoStart"));
			Assert.False(form.ContainsKey("chkNoVAC"));
			Assert.Equal("16", form["lbMaxPlayers"]);
			Assert.Equal("2", form["ddlPriority"]);
			// An affinity of 2 checks only the box at index 1.
			Assert.False(form.ContainsKey("cblAffinity$0"));
			Assert.True(form.ContainsKey("cblAffinity$1"));
			Assert.Equal("/t", form["txtHLDSToolPath"]);

			b.Post("btnApply", "txtMap", "de_dust");
			Assert.Equal("/serverproperties.aspx", b.Url);
			Assert.Contains("Server configuration changed OK.", b.Page);
			// Only the map changed, and the neighbouring fields keep their values.
			Assert.Contains("|start_map|de_dust|rcon_pass||max_players|16|", Cmd("sys_getprops \"gamma\""));
			b.Get("serverproperties.aspx");
			// The success message shows only right after applying.
			Assert.DoesNotContain("Server configuration changed OK.", b.Page);
			b.Post("Button2");
			Assert.Equal("/serverlist.aspx", b.Url);

			// With gamma's bits cleared the daemon refuses sys_getprops, and the page sends the
			// browser back to the login box.
			Cmd("sys_setwebperm \"admin\" \"gamma\" \"0\"");
			b.Post("btnProperties", "lstServers", "gamma");
			Assert.Equal("/loginbox.aspx", b.Url);
		}

		[Fact]
		public void WebUsers()
		{
			Cmd("sys_setprops \"_new\" \"name\" \"omega\" \"port\" \"1\"");
			Browser b = Browser.Login("admin", "pw");
			b.Get("webusers.aspx");
			// The users page lists "_global" alongside the real servers.
			Assert.Contains("<option value=\"_global\">", b.Page);
			Assert.Contains("<option value=\"omega\">", b.Page);
			Assert.Contains("<option value=\"admin\">", b.Page);

			b.Post("Button2", "txtUserName", "", "txtPassword", "x");
			Assert.Contains("Error: emptyname", b.Page);
			b.Post("Button2", "txtUserName", "bob", "txtPassword", "x");
			Assert.Contains("<option value=\"bob\">", b.Page);

			// Checking the boxes with values 2 and 32 stores their sum, 34, which is read back at
			// the end of this block.
			b.Post("btnSavePerm", "lstUsers", "bob", "lstServers", "omega", "chkOptions$0", "2", "chkOptions$1", "32");
			Assert.DoesNotContain("Error:", b.Page);
			// Button4 reloads the boxes for the chosen user and server from the daemon, replacing
			// the values posted here. 64 is not part of 34, so the third box stays unchecked.
			b.Post("Button4", "lstUsers", "bob", "lstServers", "omega", "chkOptions$0", null, "chkOptions$1", null);
			Assert.Equal("2", b.Form()["chkOptions$0"]);
			Assert.Equal("32", b.Form()["chkOptions$1"]);
			Assert.False(b.Form().ContainsKey("chkOptions$2"));
			Assert.Equal("34", Cmd("sys_getwebperm \"bob\" \"omega\""));

			b.Post("Button1", "lstUsers", "bob");
			Assert.DoesNotContain("<option value=\"bob\">", b.Page);

			// A user without bit 64 sees the refusal text and no user list.
			Cmd("sys_addwebuser \"carol\" \"x\"");
			b = Browser.Login("carol", "x");
			b.Get("webusers.aspx");
			Assert.Contains("You do not have access to edit web users.", b.Page);
			Assert.DoesNotContain("lstUsers", b.Page);
		}
	}
}
