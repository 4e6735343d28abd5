/*
 * Serves a small command language over .NET remoting. Each call is split into a command word and
 * quoted arguments, run under one lock against a shared DataSet of server, web user and permission
 * tables, and answered as a string array. Main builds the three tables' columns, loads the saved
 * XML into them and then registers the service, so every SingleCall instance works on the same
 * static tables. Permission checks go through Perm and Has, where a null user holds every bit.
 * Each command that changes a table writes the whole DataSet back through Saved before it replies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Text.RegularExpressions;
using System.Threading;

namespace hlds_proc_d
{
	/// <summary>
	/// The daemon: answers the client proxy on port 27800 and keeps the servers, the web users and
	/// their permission bits in hlds_proc_d.xml in its working directory.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d/hlds_proc_d%2C%20Version%3D1.0.1595.5419%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Daa71bf623f30a942", XmlTypeNamespace="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d/hlds_proc_d%2C%20Version%3D1.0.1595.5419%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Daa71bf623f30a942")]
	public class CRemoteInterface : MarshalByRefObject
	{
		/// <summary>
		/// The path is relative, so the file is read and written in the process's current
		/// directory.
		/// </summary>
		private const string DataFile = "hlds_proc_d.xml";

		// the server properties in the order that sys_getprops sends them
		private static readonly string[] Keys = { "name", "hlds_path", "mod_name", "auto_start",
			"auto_restart", "handle_gpf", "start_map", "rcon_pass", "max_players", "port", "no_vac",
			"developer", "log", "priority", "affinity", "gamedll", "auto_update", "hlds_tool_path",
			"steam_un", "steam_pw", "global_tool_cfg", "add_opt" };

		/// <summary>
		/// The tables are static, so they outlive the per-call instances that SingleCall creates
		/// and are shared by all of them.
		/// </summary>
		private static DataSet data = new DataSet("hlds_proc_d");
		private static DataTable Servers = data.Tables.Add("server");
		private static DataTable Users = data.Tables.Add("webuser");
		private static DataTable Perms = data.Tables.Add("perm");

		public static void Main()
		{
			// Keys compare with case, so names that differ only in case are different rows.
			data.CaseSensitive = true;
			foreach(string key in Keys)
			{
				// The empty default keeps new server rows free of DBNull, which the (string) casts
				// in SetProps and sys_getprops rely on.
				Servers.Columns.Add(key).DefaultValue = "";
			}
			Servers.PrimaryKey = new DataColumn[] { Servers.Columns["name"] };
			Users.PrimaryKey = new DataColumn[] { Users.Columns.Add("name") };
			Users.Columns.Add("password");
			Perms.PrimaryKey = new DataColumn[] { Perms.Columns.Add("user"), Perms.Columns.Add("server") };
			// Typed as int so that the (int) cast in Perm works on rows loaded from XML too.
			Perms.Columns.Add("bits", typeof(int));
			// The columns are built first because IgnoreSchema reads the saved rows into the
			// existing schema instead of taking one from the file.
			if(System.IO.File.Exists(DataFile))
			{
				data.ReadXml(DataFile, XmlReadMode.IgnoreSchema);
			}

			// The channel must be registered before the type is exposed, so that calls to
			// "RemoteInterface" are answered over HTTP on this port.
			ChannelServices.RegisterChannel(new HttpChannel(27800), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(CRemoteInterface),
				"RemoteInterface", WellKnownObjectMode.SingleCall);
			// Remoting serves calls on its own threads, so Main only has to keep the process
			// alive.
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Passes a null user, which Perm turns into -1 with every bit set, so every Has check
		/// passes.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d.CRemoteInterface/hlds_proc_d#ConsoleCommand")]
		public string[] ConsoleCommand(string input)
		{
			// the daemon's own console has every permission
			return Run(null, input);
		}

		/// <summary>
		/// A null name becomes "", so a remote caller never reaches the console's null path. "" has
		/// no permission rows because sys_addwebuser rejects empty names, so it holds 0 bits.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d.CRemoteInterface/hlds_proc_d#SysCommand")]
		public string[] SysCommand(string user, string input)
		{
			return Run(user == null ? "" : user, input);
		}

		private static int Perm(string user, string server)
		{
			if(user == null)
			{
				// Bits are looked up per user and server pair, and a missing row means 0. For
				// example, bits 34 (32 + 2) on "_global" pass Has for 32 and 2 but not for 64.
				return -1;
			}

			DataRow row = Perms.Rows.Find(new object[] { user, server });
			return row == null ? 0 : (int) row["bits"];
		}

		private static bool Has(string user, string server, int bit)
		{
			return (Perm(user, server) & bit) != 0;
		}

		private static string[] Names(DataTable table, string first)
		{
			// Takes column 0, the key, from every row, optionally after a leading word such as
			// "gotlist" for the array replies.
			List<string> names = new List<string>();
			if(first != null)
			{
				names.Add(first);
			}
			foreach(DataRow row in table.Rows)
			{
				names.Add((string) row[0]);
			}
			return names.ToArray();
		}

		private static string Saved(string reply)
		{
			// The whole DataSet is written on every change, so the file matches the tables after
			// each command that succeeds.
			data.WriteXml(DataFile);
			return reply;
		}

		// the error word for a user or server that a permission names, else null
		private static string Missing(string user, string server)
		{
			// The user is checked first. "_global" counts as a server without a row because it
			// holds the daemon-wide bits.
			if(Users.Rows.Find(user) == null)
			{
				return "usernotexist";
			}

			return server != "_global" && Servers.Rows.Find(server) == null ? "servernotexist" : null;
		}

		private static string SetProps(string user, List<string> a, int n)
		{
			// Creating needs bit 32 on "_global", and changing an existing server needs bit 2 on
			// that server itself. The arguments after the server name are property/value pairs.
			bool create = a[0] == "_new";
			DataRow s = create ? Servers.NewRow() : Servers.Rows.Find(a[0]);
			if(create ? !Has(user, "_global", 32) : s == null || !Has(user, a[0], 2))
			{
				return "noaccess";
			}

			// the pairs go into a copy, so that an invalid one changes nothing
			DataRow row = Servers.NewRow();
			row.ItemArray = s.ItemArray;
			// For example, "_new" "name" "s1" "port" "27015" gives n = 5, so i takes 1 and 3 and
			// stops because 6 < 5 fails; a trailing unpaired argument is ignored.
			for(int i = 1; i + 1 < n; i += 2)
			{
				// Only known columns are accepted, and only port is checked to parse as an int;
				// any other value is stored as given.
				if(!Servers.Columns.Contains(a[i]) || a[i] == "port" && !int.TryParse(a[i + 1], out _))
				{
					return "invalid " + a[i];
				}
				row[a[i]] = a[i + 1];
			}

			string name = (string) row["name"];
			if(!create)
			{
				// an existing server keeps its name
				row["name"] = a[0];
				// Copying back into the found row updates it in place, so its key and its
				// permission rows stay valid.
				s.ItemArray = row.ItemArray;
			}
			else if(name == "" || name == "_new" || name == "_global" || Servers.Rows.Find(name) != null)
			{
				// A new name must not be empty, must not be either reserved word and must not be
				// taken. A request with no name pair leaves the default "" and is refused here.
				return "invalid name";
			}
			else
			{
				Servers.Rows.Add(row);
			}
			return Saved("NoError");
		}

		// the reply of the commands that answer one word
		private static string Reply(string user, string cmd, List<string> a, int n)
		{
			// Arguments are read by position; for example, sys_login reads the name and then the
			// password, and absent arguments read as "".
			DataRow row;
			int bits;
			switch(cmd)
			{
				case "sys_login":
					row = Users.Rows.Find(a[0]);
					return row != null && (string) row["password"] == a[1] ? "ok" : "badlogin";
				case "sys_exists":
					// Runs without a permission check, so any caller can test whether a server
					// name exists.
					return Servers.Rows.Find(a[0]) != null ? "1" : "0";
				case "sys_getnumcpu":
					return Environment.ProcessorCount.ToString();
				case "sys_setprops":
					return SetProps(user, a, n);
				case "sys_addwebuser":
					// Bit 64 on "_global" controls all user administration.
					if(!Has(user, "_global", 64))
					{
						return "noaccess";
					}
					if(a[0] == "")
					{
						return "emptyname";
					}
					if(Users.Rows.Find(a[0]) != null)
					{
						return "userexists";
					}
					Users.Rows.Add(a[0], a[1]);
					return Saved("ok");
				case "sys_delwebuser":
					if(!Has(user, "_global", 64))
					{
						return "noaccess";
					}
					row = Users.Rows.Find(a[0]);
					if(row == null)
					{
						return "usernotexist";
					}
					Users.Rows.Remove(row);
					// Select returns an array, so removing rows during the loop does not disturb
					// it. Dropping these rows means a user added again under the same name starts
					// with no bits.
					foreach(DataRow perm in Perms.Select())
					{
						if((string) perm["user"] == a[0])
						{
							Perms.Rows.Remove(perm);
						}
					}
					return Saved("ok");
				case "sys_getwebperm":
					// A user may read their own bits without bit 64.
					if(!Has(user, "_global", 64) && user != a[0])
					{
						return "noaccess";
					}
					// Missing runs first, so an unknown user or server returns its error word
					// instead of "0".
					return Missing(a[0], a[1]) ?? Perm(a[0], a[1]).ToString();
				case "sys_setwebperm":
					if(!Has(user, "_global", 64))
					{
						return "noaccess";
					}
					// Any non-negative int is accepted, including 0, which stores a row that
					// grants nothing.
					if(!int.TryParse(a[2], out bits) || bits < 0)
					{
						return "badperm";
					}
					string missing = Missing(a[0], a[1]);
					if(missing != null)
					{
						return missing;
					}
					row = Perms.Rows.Find(new object[] { a[0], a[1] });
					if(row == null)
					{
						Perms.Rows.Add(a[0], a[1], bits);
					}
					else
					{
						row["bits"] = bits;
					}
					return Saved("NoError");
			}
			return "unknowncommand";
		}

		private static string[] Run(string user, string input)
		{
			// a command is a word and then its arguments in double quotes; missing ones read as ""
			List<string> a = new List<string>();
			// An argument cannot contain a double quote, and unquoted text after the command word
			// is ignored.
			foreach(Match m in Regex.Matches(input, "\"([^\"]*)\""))
			{
				a.Add(m.Groups[1].Value);
			}
			int n = a.Count;
			// The three blanks let Reply read a[0] to a[2] without range checks, while n keeps the
			// real count for SetProps.
			a.AddRange(new string[] { "", "", "" });

			// commands run one at a time
			lock(data)
			{
				string cmd = input.Trim().Split(' ')[0];
				if(cmd == "sys_servers")
				{
					// Listing servers needs no permission.
					return Names(Servers, null);
				}
				if(cmd == "sys_getwebusers")
				{
					return Has(user, "_global", 64) ? Names(Users, "gotlist") : new string[] { "noaccess" };
				}
				if(cmd == "sys_getprops")
				{
					DataRow row = Servers.Rows.Find(a[0]);
					// Needs the row and bit 2 on that server; bits held on "_global" do not count
					// here.
					if(row == null || !Has(user, a[0], 2))
					{
						return new string[] { "noaccess" };
					}
					List<string> props = new List<string>();
					// The reply alternates key and value in Keys order, for example "name", "s1",
					// "hlds_path", "".
					foreach(string key in Keys)
					{
						props.Add(key);
						props.Add((string) row[key]);
					}
					return props.ToArray();
				}
				// Every other command, including an unknown one, answers in a one-element array.
				return new string[] { Reply(user, cmd, a, n) };
			}
		}
	}
}
