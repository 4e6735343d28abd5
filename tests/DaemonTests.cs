using System;
using Xunit;
using static hlds_proc.tests.Daemon;

namespace hlds_proc.tests
{
	public class DaemonTests : IClassFixture<Daemon>
	{
		private readonly Daemon daemon;

		public DaemonTests(Daemon daemon)
		{
			this.daemon = daemon;
		}

		[Fact]
		public void Login()
		{
			// Adding a user needs bit 64, which no user holds yet, so this succeeds only through
			// the one-argument form.
			Assert.Equal("ok", Cmd("sys_addwebuser \"ann\" \"secret\""));
			Assert.Equal("ok", Cmd("", "sys_login \"ann\" \"secret\""));
			Assert.Equal("badlogin", Cmd("", "sys_login \"ann\" \"wrong\""));
			// An unknown user fails the same way as a wrong password.
			Assert.Equal("badlogin", Cmd("", "sys_login \"nobody\" \"\""));
			Assert.Equal("unknowncommand", Cmd("ann", "sys_nothing \"ann\""));
		}

		[Fact]
		public void ServersAndProperties()
		{
			Cmd("sys_addwebuser \"sam\" \"x\"");
			// The user has no bits yet, so creating a server is refused.
			Assert.Equal("noaccess", Cmd("sam", "sys_setprops \"_new\" \"name\" \"s1\""));
			// 34 is 32 + 2: bit 32 allows creating servers, and this 2 applies only to "_global".
			Cmd("sys_setwebperm \"sam\" \"_global\" \"34\"");
			Assert.Equal("NoError", Cmd("sam", "sys_setprops \"_new\" \"name\" \"s1\" \"port\" \"27015\" \"steam_pw\" \"pw\""));
			Assert.Equal("invalid name", Cmd("sam", "sys_setprops \"_new\" \"name\" \"s1\""));
			Assert.Equal("invalid name", Cmd("sam", "sys_setprops \"_new\" \"name\" \"_global\""));
			// With no name pair, the new row keeps its default name "", which is refused.
			Assert.Equal("invalid name", Cmd("sam", "sys_setprops \"_new\" \"port\" \"1\""));
			Assert.Contains("s1", Cmd("sam", "sys_servers").Split('|'));
			Assert.Equal("1", Cmd("sam", "sys_exists \"s1\""));
			Assert.Equal("0", Cmd("sam", "sys_exists \"s2\""));
			Assert.Equal(Environment.ProcessorCount.ToString(), Cmd("sam", "sys_getnumcpu"));

			// bit 2 on _global gives nothing on s1
			Assert.Equal("noaccess", Cmd("sam", "sys_getprops \"s1\""));
			Assert.Equal("noaccess", Cmd("sam", "sys_setprops \"s1\" \"port\" \"1\""));
			Cmd("sys_setwebperm \"sam\" \"s1\" \"2\"");
			// An empty port fails to parse as an int.
			Assert.Equal("invalid port", Cmd("sam", "sys_setprops \"s1\" \"port\" \"\""));
			Assert.Equal("invalid bogus", Cmd("sam", "sys_setprops \"s1\" \"bogus\" \"1\""));
			// The rename to s3 is undone and the empty add_opt is stored, so the reply below still
			// shows name s1.
			Assert.Equal("NoError", Cmd("sam", "sys_setprops \"s1\" \"name\" \"s3\" \"mod_name\" \"cstrike\" \"add_opt\" \"\""));
			Assert.Equal("name|s1|hlds_path||mod_name|cstrike|auto_start||auto_restart||handle_gpf||start_map||"
				+ "rcon_pass||max_players||port|27015|no_vac||developer||log||priority||affinity||gamedll||auto_update||"
				+ "hlds_tool_path||steam_un||steam_pw|pw|global_tool_cfg||add_opt|", Cmd("sam", "sys_getprops \"s1\""));
		}

		[Fact]
		public void WebUsers()
		{
			Cmd("sys_addwebuser \"wu\" \"x\"");
			// Without bit 64 on "_global", listing, adding and deleting users are all refused.
			Assert.Equal("noaccess", Cmd("wu", "sys_getwebusers"));
			Assert.Equal("noaccess", Cmd("wu", "sys_addwebuser \"u1\" \"x\""));
			Assert.Equal("noaccess", Cmd("wu", "sys_delwebuser \"wu\""));
			Cmd("sys_setwebperm \"wu\" \"_global\" \"64\"");
			Assert.Equal("emptyname", Cmd("wu", "sys_addwebuser \"\" \"x\""));
			Assert.Equal("ok", Cmd("wu", "sys_addwebuser \"u1\" \"x\""));
			Assert.Equal("userexists", Cmd("wu", "sys_addwebuser \"u1\" \"y\""));
			Assert.StartsWith("gotlist|", Cmd("wu", "sys_getwebusers"));
			Assert.Contains("u1", Cmd("wu", "sys_getwebusers").Split('|'));
			Assert.Equal("ok", Cmd("wu", "sys_delwebuser \"u1\""));
			Assert.Equal("usernotexist", Cmd("wu", "sys_delwebuser \"u1\""));
			Assert.DoesNotContain("u1", Cmd("wu", "sys_getwebusers").Split('|'));
		}

		[Fact]
		public void Permissions()
		{
			Cmd("sys_addwebuser \"pa\" \"x\"");
			Cmd("sys_addwebuser \"pb\" \"x\"");
			Cmd("sys_setprops \"_new\" \"name\" \"ps\" \"port\" \"1\"");
			// This user has no bits, so setting bits for anyone is refused.
			Assert.Equal("noaccess", Cmd("pa", "sys_setwebperm \"pa\" \"ps\" \"2\""));
			Assert.Equal("noaccess", Cmd("pa", "sys_getwebperm \"pb\" \"ps\""));
			// Reading one's own bits needs no bit 64, and a missing row reads as 0.
			Assert.Equal("0", Cmd("pa", "sys_getwebperm \"pa\" \"ps\""));
			Assert.Equal("badperm", Cmd("sys_setwebperm \"pb\" \"ps\" \"-1\""));
			Assert.Equal("badperm", Cmd("sys_setwebperm \"pb\" \"ps\" \"x\""));
			Assert.Equal("usernotexist", Cmd("sys_setwebperm \"pz\" \"ps\" \"2\""));
			Assert.Equal("servernotexist", Cmd("sys_setwebperm \"pb\" \"pz\" \"2\""));
			Assert.Equal("servernotexist", Cmd("sys_getwebperm \"pb\" \"pz\""));
			// Bit 64 granted by the console lets this user manage other users' bits.
			Assert.Equal("NoError", Cmd("sys_setwebperm \"pb\" \"_global\" \"64\""));
			Assert.Equal("NoError", Cmd("pb", "sys_setwebperm \"pa\" \"ps\" \"2\""));
			Assert.Equal("2", Cmd("pb", "sys_getwebperm \"pa\" \"ps\""));

			// a user made again under a deleted one's name starts without its bits
			Cmd("sys_delwebuser \"pa\"");
			Cmd("sys_addwebuser \"pa\" \"x\"");
			Assert.Equal("0", Cmd("pb", "sys_getwebperm \"pa\" \"ps\""));
		}

		[Fact]
		public void DataSurvivesRestart()
		{
			Cmd("sys_addwebuser \"keep\" \"x\"");
			Cmd("sys_setprops \"_new\" \"name\" \"kept\" \"port\" \"27016\"");
			Cmd("sys_setwebperm \"keep\" \"kept\" \"2\"");
			// Stopping and starting makes the daemon reload the XML file that Saved wrote after
			// each change.
			daemon.Stop();
			daemon.Start();
			Assert.Equal("ok", Cmd("", "sys_login \"keep\" \"x\""));
			Assert.Equal("2", Cmd("keep", "sys_getwebperm \"keep\" \"kept\""));
			Assert.StartsWith("name|kept|", Cmd("keep", "sys_getprops \"kept\""));
		}
	}
}
