using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace hlds_proc_web
{
	/// <summary>
	/// Lists the daemon's servers and opens serverproperties.aspx for the chosen one, or for a new
	/// server, through Session["gsconf"].
	/// </summary>
	public class serverlist : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.ListBox lstServers;
		protected System.Web.UI.WebControls.Button btnProperties;
		protected System.Web.UI.WebControls.Button btnNew;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// see if user has been authenticated yet
			if (Session["hldsp_un"] == null)
			{
				Response.Redirect("loginbox.aspx");
				return;
			}

			if(!IsPostBack)
			{
				foreach(string svr in Global.HP_Cmd((string) Session["hldsp_un"], "sys_servers"))
				{
					lstServers.Items.Add(svr);
				}

				// the server chosen last starts selected
				ListItem li = lstServers.Items.FindByValue(Convert.ToString(Session["gsconf"]));
				if(li != null)
				{
					li.Selected = true;
				}
			}
		}

		#region Web Form

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			this.Load += new EventHandler(this.Page_Load);
		}
		#endregion

		private void btnProperties_Click(object sender, System.EventArgs e)
		{
			if(lstServers.SelectedValue != "")
			{
				Session["gsconf"] = lstServers.SelectedValue;
				Response.Redirect("serverproperties.aspx");
			}
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			Session["gsconf"] = "_new";
			Response.Redirect("serverproperties.aspx");
		}
	}
}
