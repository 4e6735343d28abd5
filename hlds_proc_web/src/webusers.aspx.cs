/*
 * Manages web login accounts and their permissions per server through Global.HP_Cmd commands sent
 * as the session user. Page_Load requires a logged-in user and fills the server list with
 * "_global" plus the names from sys_servers. On the first request it also fills the user list from
 * a sys_getwebusers reply, which starts with "gotlist" and is followed by names, and it hides the
 * editing section when the reply is "noaccess". Adding or deleting a user reloads that list.
 * Button4 loads a user's permission mask for the selected server into the chkOptions checkboxes,
 * and btnSavePerm ORs the checked item values back into a mask and sends it.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace hlds_proc_web
{
	public class webusers : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageHelp;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Label lblInvalid;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.CheckBoxList chkOptions;
		protected System.Web.UI.WebControls.Button Button4;
		protected System.Web.UI.WebControls.ListBox lstServers;
		protected System.Web.UI.WebControls.ListBox lstUsers;
		protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
		protected System.Web.UI.WebControls.Button btnSavePerm;
		protected System.Web.UI.WebControls.Label Label2;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// see if user has been authenticated yet
			if (Session["hldsp_un"] == null)
			{
				Response.Redirect("loginbox.aspx");
				return;
			}
	
			// load all servers into a lb
			if (!IsPostBack)
			{
				// "_global" is the permission target for rights not tied to one server, such as
				// the bit 32 checked by the server properties page before a new server can be
				// added.
				lstServers.Items.Clear();

				// add global
				lstServers.Items.Add("_global");
			}

			// This runs on postbacks too, when the list still holds earlier entries, so the
			// duplicate check lets new servers appear without repeating existing ones.
			string[] servers = Global.HP_Cmd((string) Session["hldsp_un"], "sys_servers");
			foreach(string svr in servers)
			{
				// check for duplicates and only add when not already present
				bool dup = false;
				foreach(ListItem li in lstServers.Items)
				{
					if(li.Value == svr)
					{
						dup = true;
						break;
					}
				}

				if(!dup)
				{
					lstServers.Items.Add(svr);
				}
			}

			// load all users into lb
			string[] users = Global.HP_Cmd((string) Session["hldsp_un"], "sys_getwebusers");

			// check if user does not have access to web users
			if(users[0] == "noaccess")
			{
				// The page still renders, but the section holding the editing controls is hidden.
				lblPageHelp.Text = "You do not have access to edit web users.";
				DIV1.Visible = false;
			}
							
			if (!IsPostBack)
			{
				lstUsers.Items.Clear();

				if(users[0] == "gotlist")
				{
					// Index 0 holds the status word, so names start at index 1.
					for(int i = 1; i < users.Length; ++i)
					{
						lstUsers.Items.Add(users[i]);
					}
				}
			}

		}

		#region Web Form

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button4.Click += new System.EventHandler(this.Button4_Click);
			this.btnSavePerm.Click += new System.EventHandler(this.btnSavePerm_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new EventHandler(this.Page_Load);

		}
		#endregion

		private void showerror(string error)
		{
			lblInvalid.Text = error;
			lblInvalid.Visible = true;
		}

		// quotes delimit the command arguments, so they must not appear inside a value
		private string Arg(string val)
		{
			if(val == null)
			{
				return "";
			}

			return val.Replace("\"", "");
		}

		private void Button2_Click(object sender, System.EventArgs e)
		{
			lblInvalid.Visible = false;
	
			// Both values pass through Arg before quoting. On "ok" the user list is fetched again;
			// otherwise the reply text is shown as the error.
			string[] result = Global.HP_Cmd((string) Session["hldsp_un"],
				"sys_addwebuser \"" + Arg(txtUserName.Text) + "\" \"" 
				+ Arg(txtPassword.Text) + "\"");
			if(result[0] != "ok")
			{
				showerror("Error: " + result[0]);
			}
			else
			{
				string[] users = Global.HP_Cmd((string) Session["hldsp_un"], "sys_getwebusers");
				lstUsers.Items.Clear();

				if(users[0] == "gotlist")
				{
					for(int i = 1; i < users.Length; ++i)
					{
						lstUsers.Items.Add(users[i]);
					}
				}
			}
			// The name box is cleared whether or not the add succeeded, while the password box is
			// left as it is.
			txtUserName.Text = "";
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			lblInvalid.Visible = false;
	
			// With no user selected, SelectedValue is an empty string, and that empty name is what
			// gets sent.
			string[] result = Global.HP_Cmd((string) Session["hldsp_un"],
				"sys_delwebuser \"" + lstUsers.SelectedValue + "\"");
			if(result[0] != "ok")
			{
				showerror("Error: " + result[0]);
			}
			else
			{
				string[] users = Global.HP_Cmd((string) Session["hldsp_un"], "sys_getwebusers");
				lstUsers.Items.Clear();

				if(users[0] == "gotlist")
				{
					for(int i = 1; i < users.Length; ++i)
					{
						lstUsers.Items.Add(users[i]);
					}
				}
			}
		}

		private void Button4_Click(object sender, System.EventArgs e)
		{
			lblInvalid.Visible = false;
			
			// get the permissions for the selected server and user
			string[] result = Global.HP_Cmd((string) Session["hldsp_un"],
				"sys_getwebperm \"" + lstUsers.SelectedValue + "\" \"" 
				+ lstServers.SelectedValue + "\"");
			
			if(result[0] == "noaccess")
			{
				showerror("Error: You do not have access to get the permissions.");
				return;
			}

			if(result[0] == "usernotexist")
			{
				showerror("Error: Selected user does not exist.");
				return;
			}

			if(result[0] == "servernotexist")
			{
				showerror("Error: Selected server does not exist.");
				return;
			}


			// If the reply is not one of the status words above, it should be a numeric mask;
			// anything unparsable becomes 0 and every box ends up cleared.
			int perms = 0;
			
			try
			{
				perms = System.Convert.ToInt32(result[0]);
			}
			catch
			{
				perms = 0;
			}

			// set the permission checkboes accordingly
			for(int i = 0; i < chkOptions.Items.Count; ++i)
			{

				chkOptions.Items[i].Selected = false;

				int checkperm = 0;
				try
				{
					checkperm = System.Convert.ToInt32(chkOptions.Items[i].Value);
				}
				catch
				{
					checkperm = 0;
				}

				// Each item's value is treated as a bit flag. With perms 5 and item values 1, 2
				// and 4, the items 1 and 4 are checked. An item whose value is zero or not a
				// number is never checked.
				if(checkperm != 0 && ((perms & checkperm) > 0))
				{
					chkOptions.Items[i].Selected = true;
				}
			}
		}

		private void btnSavePerm_Click(object sender, System.EventArgs e)
		{
			lblInvalid.Visible = false;

			int perms = 0;

			// calc total permissions integer
			for(int i = 0; i < chkOptions.Items.Count; ++i)
			{
				// This is the inverse of Button4_Click: with items 1 and 4 checked, perms becomes
				// 5. Items with a zero or unparsable value add nothing.
				if(chkOptions.Items[i].Selected == true)
				{
					int checkperm = 0;
					try
					{
						checkperm = System.Convert.ToInt32(chkOptions.Items[i].Value);
					}
					catch
					{
						checkperm = 0;
					}

					if(checkperm != 0)
					{
						perms |= checkperm;
					}
				}
			}

			string[] result = Global.HP_Cmd((string) Session["hldsp_un"],
				"sys_setwebperm \"" + lstUsers.SelectedValue + "\" \"" 
				+ lstServers.SelectedValue + "\" \"" + perms.ToString() + "\"");
			
			if(result[0] == "noaccess")
			{
				showerror("Error: You do not have access to set permissions for a user.");
				return;
			}

			if(result[0] == "badperm")
			{
				showerror("Error: Bad permission value sent to hlds_proc_d server.");
				return;
			}

			// Only "NoError" counts as success, and success shows no message.
			if(result[0] != "NoError")
			{
				showerror("Error: " + result[0]);
				return;
			}
		}
	}
}
