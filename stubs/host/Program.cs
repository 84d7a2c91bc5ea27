// A plain stand-in of the host game's start and its plug-in loading, not the game: it sets an
// empty world, opens a main window with one first menu and merges the plug-in's menu
// contributions into it. Nothing more.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using freetrain.contributions.others;
using freetrain.world;

namespace freetrain.contributions.others
{
	public abstract class MenuContribution
	{
		protected MenuContribution(XmlElement e)
		{
		}

		public abstract void mergeMenu(MainMenu containerMenu);
	}
}

namespace freetrain
{
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			World.world = new World(new Location(64, 64, 8), 2);
			Form main = new Form();
			main.Text = "host";
			main.Menu = new MainMenu();
			main.Menu.MenuItems.Add("ファイル");
			loadPlugin(args[0], main.Menu);
			Application.Run(main);
		}

		// Creates each menu contribution of dir/plugin.xml from its class and codebase, and
		// merges it into the menu.
		public static void loadPlugin(string dir, MainMenu menu)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(dir, "plugin.xml"));
			foreach(XmlElement e in doc.SelectNodes("//contribution[@type='menu']"))
			{
				XmlElement c = (XmlElement)e.SelectSingleNode("class");
				Type t = Assembly.LoadFrom(Path.Combine(dir, c.GetAttribute("codebase"))).GetType(c.GetAttribute("name"), true);
				((MenuContribution)Activator.CreateInstance(t, e)).mergeMenu(menu);
			}
		}
	}
}
