/*
 * Edits one game server's configuration by exchanging text commands through Global.HP_Cmd, keyed
 * by the session user name in Session["hldsp_un"] and the server name in Session["gsconf"].
 * Page_Load first checks access: for an existing server it needs permission 2 on that server, and
 * for the "_new" marker it needs permission 32 on "_global". On the first request it then builds
 * the list controls and copies the key/value pairs returned by sys_getprops into the form.
 * btnApply_Click reads the same controls back into a sys_setprops command of quoted pairs. On
 * success it stores a message in Session["property_state"] and redirects, and the next Page_Load
 * shows that message once and clears it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace hlds_proc_web
{
	public class serverproperties : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.Label Label9;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.Label Label11;
		protected System.Web.UI.WebControls.Label Label12;
		protected System.Web.UI.WebControls.Label Label13;
		protected System.Web.UI.WebControls.Label Label14;
		protected System.Web.UI.WebControls.Label Label15;
		protected System.Web.UI.WebControls.CheckBox chkHandleGPF;
		protected System.Web.UI.WebControls.CheckBox chkAutoRestart;
		protected System.Web.UI.WebControls.TextBox txtGameDir;
		protected System.Web.UI.WebControls.TextBox txtHLDSPath;
		protected System.Web.UI.WebControls.CheckBox chkAutoStart;
		protected System.Web.UI.WebControls.TextBox txtServerName;
		protected System.Web.UI.WebControls.TextBox txtMap;
		protected System.Web.UI.WebControls.TextBox txtRconPass;
		protected System.Web.UI.WebControls.DropDownList ddlPriority;
		protected System.Web.UI.WebControls.ListBox lbMaxPlayers;
		protected System.Web.UI.WebControls.TextBox txtPort;
		protected System.Web.UI.WebControls.CheckBox chkNoVAC;
		protected System.Web.UI.WebControls.CheckBox chkDevMode;
		protected System.Web.UI.WebControls.CheckBox chkLogging;
		protected System.Web.UI.WebControls.CheckBoxList cblAffinity;
		protected System.Web.UI.WebControls.TextBox txtGameDLL;
		protected System.Web.UI.WebControls.CheckBox chkAutoUpdate;
		protected System.Web.UI.WebControls.TextBox txtHLDSToolPath;
		protected System.Web.UI.WebControls.TextBox txtSteamUn;
		protected System.Web.UI.WebControls.TextBox txtSteamPw;
		protected System.Web.UI.WebControls.CheckBox chkUseGlobal;
		protected System.Web.UI.WebControls.TextBox txtAddOptions;
		protected System.Web.UI.WebControls.Label lblServerName;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Label lblError;
		protected System.Web.UI.WebControls.Button btnApply;
		protected System.Web.UI.WebControls.TextBox txtSteamPass;
		protected System.Web.UI.WebControls.Label Label2;

		/// <summary>
		/// Returns the parsed integer, or defval when Convert.ToInt32 throws. For example, "abc"
		/// gives defval, while a null string gives 0, because Convert.ToInt32 maps null to 0 rather
		/// than throwing.
		/// </summary>
		private int ToNum(string str, int defval)
		{
			int num = defval;
			try
			{
				num = System.Convert.ToInt32(str);
			}
			catch
			{
				num = defval;
			}
			return num;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// see if user has been authenticated yet
			if (Session["hldsp_un"] == null)
			{
				Response.Redirect("loginbox.aspx");
				return;
			}

			// "_new" marks the creation of a server; any other value is taken as the name of an
			// existing server.
			if((string) Session["gsconf"] != "_new")
			{
				// see if user has access to this server
				if(!Global.HP_HasPermission((string) Session["hldsp_un"], (string) Session["gsconf"], 2))
				{
					Response.Redirect("loginbox.aspx");
					return;
				}

				// see if server exists
				string[] ret = Global.HP_Cmd((string) Session["hldsp_un"], 
					"sys_exists \"" + Session["gsconf"] + "\"");
				// A sys_exists reply of "0" means the server is gone, so the name is cleared from
				// the session before going back to the list.
				if(ret[0] == "0")
				{
					Session["gsconf"] = "";
					Response.Redirect("serverlist.aspx");
					return;
				}
			}
			else
			{
				// new server, user must be allowed to add servers
				if(!Global.HP_HasPermission((string) Session["hldsp_un"], "_global", 32))
				{
					Response.Redirect("serverlist.aspx");
					return;
				}

				// if new server, the name is editable
				txtServerName.Enabled = true;

				// set name of server as new for titles etc.
				lblServerName.Text = "New Server";
			}

			// Shows, in green, the message left by a successful apply before its redirect, then
			// blanks it so that later loads do not repeat it; a missing session value leaves the
			// label empty.
			lblError.ForeColor = Color.Green;
			lblError.Text = (string) Session["property_state"];
			Session["property_state"] = "";

			int i = 0;
			// Lists and stored values are filled only on the first request. On a postback, view
			// state keeps the items and the user's edits, and rebuilding them here would duplicate
			// items and overwrite the input.
			if(!IsPostBack)
			{
				// set up some controls
				for(i = 0; i <= 32; ++i)
				{
                    // The items run 0 to 32 in order, so an item's index equals its player count.
                    // That is why the stored max_players value is applied through SelectedIndex.
                    lbMaxPlayers.Items.Add(new ListItem(i.ToString()));
				}

				// set up affinity according to number of cpu's
				string[] ret = Global.HP_Cmd((string) Session["hldsp_un"], "sys_getnumcpu");
				int numCpu = 0;
				
				try
				{
					numCpu = System.Convert.ToInt32(ret[0]);
				}
				catch
				{
					// If the CPU count reply is not a number, 16 CPU checkboxes are shown.
					numCpu = 16;
				}
				for(i = 0; i < numCpu; ++i)
				{
					// Each checkbox's value is its CPU index and starts selected, so a new server
					// defaults to using every listed CPU.
					ListItem li = new ListItem("CPU" + i.ToString(), i.ToString());
					li.Selected = true;
					cblAffinity.Items.Add(li);
				}

				// Index 1 is the default priority, and it matches the fallback ToNum uses below
				// for an unreadable stored priority.
				ddlPriority.SelectedIndex = 1;

				// load existing server properties if the serverconf is set 
				if((string) Session["gsconf"] != "_new")
				{
					// The reply is read two entries at a time as key then value. Keys not matched
					// below are ignored, and a key missing from the reply leaves its control at
					// the default set above.
					string[] result = Global.HP_Cmd((string) Session["hldsp_un"],
						"sys_getprops \"" + Session["gsconf"] + "\"");

					// sys_getprops returns key value pairs (kvps) in the following format:
					// key1 value1 key2 value2 key3 value3 etc.
					for(i = 0; i < result.Length; i += 2)
					{
						string val = result[i + 1];

						// in order that the keys are sent, check them and set the form accordingly
						if(result[i] == "name")
						{
							lblServerName.Text = val;
							txtServerName.Text = val;
						}
						else if(result[i] == "hlds_path")
						{
							txtHLDSPath.Text = val;
						}
						else if(result[i] == "mod_name")
						{
							txtGameDir.Text = val;
						}
						else if(result[i] == "auto_start")
						{
							chkAutoStart.Checked = (val == "1"); 
						}
						else if(result[i] == "auto_restart")
						{
							chkAutoRestart.Checked = (val == "1"); 
						}
						else if(result[i] == "handle_gpf")
						{
							chkHandleGPF.Checked = (val == "1"); 
						}
						else if(result[i] == "start_map")
						{
							txtMap.Text = val;
						}
						else if(result[i] == "rcon_pass")
						{
							txtRconPass.Text = val;
						}
						else if(result[i] == "max_players")
						{
                            // An unreadable value falls back to index 8, which is 8 players.
                            lbMaxPlayers.SelectedIndex = ToNum(val, 8);
						}
						else if(result[i] == "port")
						{
							txtPort.Text = val;
						}
						else if(result[i] == "no_vac")
						{
							chkNoVAC.Checked = (val == "1"); 
						}
						else if(result[i] == "developer")
						{
							chkDevMode.Checked = (val == "1"); 
						}
						else if(result[i] == "log")
						{
							chkLogging.Checked = (val == "1"); 
						}
						else if(result[i] == "priority")
						{
							ddlPriority.SelectedIndex = ToNum(val, 1);
						}
						else if(result[i] == "affinity")
						{
							// Bit j of the mask selects checkbox CPUj. For example, "5" (binary
							// 101) checks CPU0 and CPU2 and clears CPU1. The fallback (1 <<
							// numCpu) - 1 sets every bit, so with 4 CPUs it is 15 and all four
							// boxes are checked.
							int affval = ToNum(val, (1 << numCpu) - 1);
							for(int j = 0; j < cblAffinity.Items.Count; ++j)
							{
								// set the affinity checkboxes to selected
								if((affval & (1 << j)) > 0)
								{
									cblAffinity.Items[j].Selected = true;
								}
								else
								{
									cblAffinity.Items[j].Selected = false;
								}
							}
						}
						else if(result[i] == "gamedll")
						{
							txtGameDLL.Text = val;
						}
						else if(result[i] == "auto_update")
						{
							chkAutoUpdate.Checked = (val == "1"); 
						}
						else if(result[i] == "hlds_tool_path"
							|| result[i] == "steam_un" || result[i] == "steam_pw")
						{
							if(result[i] == "hlds_tool_path")
							{
								txtHLDSToolPath.Text = val;
							}
							else if(result[i] == "steam_un")
							{
								txtSteamUn.Text = val;
							}
							else if(result[i] == "steam_pw")
							{
								// The stored steam password is shown in txtSteamPass, the same box
								// that btnApply_Click reads back.
								txtSteamPass.Text = val;
							}
						}
						else if(result[i] == "global_tool_cfg")
						{
							chkUseGlobal.Checked = (val == "1"); 
						}
						else if(result[i] == "add_opt")
						{
							txtAddOptions.Text = val;
						}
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
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			this.Load += new EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Returns to the server list without sending anything.
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("serverlist.aspx");
		}

		/// <summary>
		/// Encodes a checkbox as "1" or "0", the same encoding Page_Load reads back with val ==
		/// "1".
		/// </summary>
		private string CBResult(CheckBox cb)
		{
			if(cb.Checked)
			{
				return "1";
			}

			return "0";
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

		private void btnApply_Click(object sender, System.EventArgs e)
		{
			// The command begins with the quoted server name, which is "_new" when a server is
			// being created; 500 is only the builder's starting capacity.
			System.Text.StringBuilder cmd = new System.Text.StringBuilder(
				"sys_setprops \"" + Session["gsconf"] + "\" ", 500);

			// Each property is appended as "key" "value" followed by a space. Arg strips quotes
			// from free text, so a name typed as My "Best" Server is sent as "My Best Server".
			cmd.Append("\"name\" ");
			cmd.Append("\"" + Arg(txtServerName.Text) + "\" ");

			cmd.Append("\"hlds_path\" ");
			cmd.Append("\"" + Arg(txtHLDSPath.Text) + "\" ");

			cmd.Append("\"mod_name\" ");
			cmd.Append("\"" + Arg(txtGameDir.Text) + "\" ");

			cmd.Append("\"auto_start\" ");
			cmd.Append("\"" + CBResult(chkAutoStart) + "\" ");

			cmd.Append("\"auto_restart\" ");
			cmd.Append("\"" + CBResult(chkAutoRestart) + "\" ");

			cmd.Append("\"handle_gpf\" ");
			cmd.Append("\"" + CBResult(chkHandleGPF) + "\" ");

			cmd.Append("\"start_map\" ");
			cmd.Append("\"" + Arg(txtMap.Text) + "\" ");

			cmd.Append("\"rcon_pass\" ");
			cmd.Append("\"" + Arg(txtRconPass.Text) + "\" ");

			cmd.Append("\"max_players\" ");
            // The selected item's value is its own text, a digit string built in Page_Load, so it
            // is sent as is.
            cmd.Append("\"" + lbMaxPlayers.SelectedValue + "\" ");

			cmd.Append("\"port\" ");
			cmd.Append("\"" + Arg(txtPort.Text) + "\" ");

			cmd.Append("\"no_vac\" ");
			cmd.Append("\"" + CBResult(chkNoVAC) + "\" ");

			cmd.Append("\"developer\" ");
			cmd.Append("\"" + CBResult(chkDevMode) + "\" ");

			cmd.Append("\"log\" ");
			cmd.Append("\"" + CBResult(chkLogging) + "\" ");

			cmd.Append("\"priority\" ");
			cmd.Append("\"" + ddlPriority.SelectedValue + "\" ");

			// compose the affinity value from the check boxes
			int aff = 0;
			int i;
			// This is the inverse of the loading loop: with CPU0 and CPU2 checked, aff becomes 1 |
			// 4 = 5.
			for(i = 0; i < cblAffinity.Items.Count; ++i)
			{
				if(cblAffinity.Items[i].Selected)
				{
					aff |= (1 << i);
				}
			}

			cmd.Append("\"affinity\" ");
			cmd.Append("\"" + aff.ToString() + "\" ");

			cmd.Append("\"gamedll\" ");
			cmd.Append("\"" + Arg(txtGameDLL.Text) + "\" ");

			cmd.Append("\"auto_update\" ");
			cmd.Append("\"" + CBResult(chkAutoUpdate) + "\" ");

			cmd.Append("\"hlds_tool_path\" ");
			cmd.Append("\"" + Arg(txtHLDSToolPath.Text) + "\" ");

			cmd.Append("\"steam_un\" ");
			cmd.Append("\"" + Arg(txtSteamUn.Text) + "\" ");

			// An empty password box leaves the steam_pw pair out of the command altogether.
			if(txtSteamPass.Text != "")
			{
				cmd.Append("\"steam_pw\" ");
				cmd.Append("\"" + Arg(txtSteamPass.Text) + "\" ");
			}

			cmd.Append("\"global_tool_cfg\" ");
			cmd.Append("\"" + CBResult(chkUseGlobal) + "\" ");

			cmd.Append("\"add_opt\" ");
			cmd.Append("\"" + Arg(txtAddOptions.Text) + "\" ");

			string[] ret = Global.HP_Cmd((string) Session["hldsp_un"], cmd.ToString());
			// Any reply other than "NoError" is shown in red together with the returned text, and
			// the form keeps what the user entered.
			if(ret[0] != "NoError")
			{
				lblError.ForeColor = Color.Red;
				lblError.Text = "One of the properties set was invalid. (" + ret[0] + ").";
			}
			else
			{
				// The message is kept in the session so that it survives the redirect and is
				// displayed by the next Page_Load.
				Session["property_state"] = "Server configuration changed OK.";

                // if this was creating a new server, redirect user to serverlist because
                // otherwise the wrong server details would be displayed
                if ((string)Session["gsconf"] != "_new")
                {
                    //send browser back to the same servers properties page - mono friendly
                    Response.Redirect(HttpContext.Current.Request.Url.AbsolutePath);
                }
                else
                {
                    Session["gsconf"] = "";
                    Response.Redirect("serverlist.aspx");
                }
				

			}
		}
	}
}
