using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using hlds_proc_d;
using Xunit;

// the daemon's port is fixed, so one fixture runs at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace hlds_proc.tests
{
	/// <summary>
	/// Runs the daemon in a fresh working directory while a test class runs.
	/// </summary>
	public class Daemon : IDisposable
	{
		public static readonly string Root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../..");
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private Process proc;

		public Daemon()
		{
			Directory.CreateDirectory(dir);
			Start();
		}

		public void Start()
		{
			proc = Process.Start(new ProcessStartInfo("mono", Root + "/hlds_proc_d/daemon/bin/Debug/net48/hlds_proc_d.exe")
				{ WorkingDirectory = dir, UseShellExecute = false });
			for(int i = 0; ; ++i)
			{
				try
				{
					Cmd("sys_getnumcpu");
					return;
				}
				catch when (i < 100)
				{
					Thread.Sleep(100);
				}
			}
		}

		public void Stop()
		{
			proc.Kill();
			proc.WaitForExit();
		}

		public virtual void Dispose()
		{
			Stop();
			Directory.Delete(dir, true);
		}

		// the reply lines joined by |, from the daemon's console or as a web user
		public static string Cmd(string input)
		{
			return String.Join("|", new CRemoteInterface().ConsoleCommand(input));
		}

		public static string Cmd(string user, string input)
		{
			return String.Join("|", new CRemoteInterface().SysCommand(user, input));
		}
	}

	/// <summary>
	/// The daemon with the web user admin (password pw, bits 96 on _global), and the web part
	/// served on port 8089 by its start script.
	/// </summary>
	public class Site : Daemon
	{
		private readonly Process web;

		public Site()
		{
			Cmd("sys_addwebuser \"admin\" \"pw\"");
			Cmd("sys_setwebperm \"admin\" \"_global\" \"96\"");
			web = Process.Start(new ProcessStartInfo("sh", Root + "/hlds_proc_web/start.sh 8089") { UseShellExecute = false });
			for(int i = 0; ; ++i)
			{
				try
				{
					new Browser().Get("banner.aspx");
					return;
				}
				catch when (i < 300)
				{
					Thread.Sleep(200);
				}
			}
		}

		public override void Dispose()
		{
			Process.Start("kill", web.Id.ToString()).WaitForExit();
			web.WaitForExit();
			base.Dispose();
		}
	}

	/// <summary>
	/// What a browser does: keeps cookies, follows redirects, and posts a form with the values
	/// that its fields show, changed by the test, and the clicked button.
	/// </summary>
	public class Browser
	{
		private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
			{ BaseAddress = new Uri("http://127.0.0.1:8089/") };
		public string Page;
		public string Url;

		public static Browser Login(string user, string password)
		{
			Browser b = new Browser();
			b.Get("loginbox.aspx");
			b.Post("btnLogin", "txtUserName", user, "txtPassword", password);
			return b;
		}

		public string Get(string url)
		{
			return Load(http.GetAsync(url).Result);
		}

		private string Load(HttpResponseMessage res)
		{
			// the body is read first, so that the connection is free again after an error
			Url = res.RequestMessage.RequestUri.AbsolutePath;
			Page = res.Content.ReadAsStringAsync().Result;
			res.EnsureSuccessStatusCode();
			return Page;
		}

		private static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
			return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
		}

		// the fields that the form would send: texts, checked boxes and selected options
		public Dictionary<string, string> Form()
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach(Match m in Regex.Matches(Page, "<input [^>]*>"))
			{
				string type = Attr(m.Value, "type");
				if(type != "submit" && Attr(m.Value, "disabled") == null && (type != "checkbox" || Attr(m.Value, "checked") != null))
				{
					form[Attr(m.Value, "name")] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
				}
			}
			foreach(Match m in Regex.Matches(Page, "<select name=\"([^\"]*)\"(.*?)</select>", RegexOptions.Singleline))
			{
				Match o = Regex.Match(m.Groups[2].Value, "selected=\"selected\" value=\"([^\"]*)\"");
				if(o.Success)
				{
					form[m.Groups[1].Value] = o.Groups[1].Value;
				}
			}
			return form;
		}

		// fields are name, value pairs; a null value leaves the field out, as an unchecked box
		public string Post(string button, params string[] fields)
		{
			Dictionary<string, string> form = Form();
			form[button] = "x";
			for(int i = 0; i < fields.Length; i += 2)
			{
				form[fields[i]] = fields[i + 1];
				if(fields[i + 1] == null)
				{
					form.Remove(fields[i]);
				}
			}
			return Load(http.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
		}
	}
}
