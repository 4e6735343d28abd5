using System;

namespace hlds_proc_cmd
{
	/// <summary>
	/// Sends its arguments as one command to the daemon's console and prints each reply line,
	/// for example: mono hlds_proc_cmd.exe 'sys_addwebuser "admin" "secret"'
	/// </summary>
	public class hlds_proc_cmd
	{
		public static void Main(string[] args)
		{
			foreach(string line in new hlds_proc_d.CRemoteInterface().ConsoleCommand(String.Join(" ", args)))
			{
				Console.WriteLine(line);
			}
		}
	}
}
