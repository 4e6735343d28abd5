using System;
using System.Web;
using hlds_proc_d;

namespace hlds_proc_web
{
	/// <summary>
	/// The site's application class. The pages reach the daemon through its two helpers.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Runs the command on the daemon as the given web user and returns its reply.
		/// </summary>
		public static string[] HP_Cmd(string user, string command)
		{
			return new CRemoteInterface().SysCommand(user, command);
		}

		/// <summary>
		/// True when the user's permission bits on the server hold bit; a reply that is not a
		/// number means no.
		/// </summary>
		public static bool HP_HasPermission(string user, string server, int bit)
		{
			int perms;
			string[] ret = HP_Cmd(user, "sys_getwebperm \"" + user + "\" \"" + server + "\"");
			return int.TryParse(ret[0], out perms) && (perms & bit) != 0;
		}
	}
}
