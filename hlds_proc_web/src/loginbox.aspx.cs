using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace hlds_proc_web
{
	/// <summary>
	/// Checks a web user's name and password with the daemon and keeps the name in
	/// Session["hldsp_un"], which the other pages require.
	/// </summary>
	public class loginbox : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Button btnLogin;

		#region Web Form

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
		}
		#endregion

		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			// quotes delimit the command arguments, so they are removed from the values
			string user = txtUserName.Text.Replace("\"", "");
			string pass = txtPassword.Text.Replace("\"", "");
			if(user == "" || pass == "")
			{
				lblError.Text = "Enter a user name and a password.";
				return;
			}

			string[] ret = Global.HP_Cmd(user, "sys_login \"" + user + "\" \"" + pass + "\"");
			if(ret[0] != "ok")
			{
				lblError.Text = "Wrong user name or password.";
				return;
			}

			Session["hldsp_un"] = user;
			Response.Redirect("serverlist.aspx");
		}
	}
}
