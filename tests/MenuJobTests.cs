using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using freetrain;
using freetrain.world;
using freetrain.world.rail;
using Xunit;

namespace jp.sytelio.file.dxf.tests
{
	// The plug-in's two menu jobs, clicked as the host merges them from the shipped plugin.xml,
	// in a folder of their own where rail.dxf is written and read.
	public class MenuJobTests : IDisposable
	{
		private readonly MainMenu menu = new MainMenu();
		private readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
		private readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public MenuJobTests()
		{
			Directory.CreateDirectory(work);
			Directory.SetCurrentDirectory(work);
			menu.MenuItems.Add("ファイル");
			Program.loadPlugin(bin, menu);
			newWorld();
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(bin);
			Directory.Delete(work, true);
		}

		private static void newWorld()
		{
			World.world = new World(new Location(16, 16, 4), 1);
		}

		private static Direction d(int index)
		{
			return Direction.get(index);
		}

		private static TrafficVoxel voxel(int x, int y, int z)
		{
			return World.world[new Location(x, y, z)] as TrafficVoxel;
		}

		// The rail's directions as bits of their index, 0 for a cell with no rail.
		private static int bits(int x, int y, int z)
		{
			TrafficVoxel v = voxel(x, y, z);
			return v == null || v.railRoad == null ? 0 : Enumerable.Range(0, 8).Where(i => v.railRoad.getPattern().hasRail(i)).Sum(i => 1 << i);
		}

		private void click(string text)
		{
			menu.MenuItems[0].MenuItems.Cast<MenuItem>().Single(i => i.Text == text).PerformClick();
		}

		private PositionForm openForm()
		{
			click("線路データ読込");
			return Application.OpenForms.OfType<PositionForm>().Single();
		}

		private void load(int x, int y)
		{
			PositionForm form = openForm();
			form.Controls["tbxXPos"].Text = x.ToString();
			form.Controls["tbxYPos"].Text = y.ToString();
			((Button)form.Controls["btnSubmit"]).PerformClick();
			Assert.Empty(Application.OpenForms.OfType<PositionForm>());
		}

		// A new voxel at x, 2, 1 for a rail.
		private static TrafficVoxel cell(int x)
		{
			return TrafficVoxel.getOrCreate(new Location(x, 2, 1));
		}

		// Saves by 線路データ保存, then leaves an empty world to load into.
		private void save()
		{
			click("線路データ保存");
			newWorld();
		}

		// A straight rail, a curve, a junction and a slope.
		private void saveSample()
		{
			new SingleRailRoad(cell(2), RailPattern.get(d(0), d(4)));
			new SingleRailRoad(cell(3), RailPattern.get(d(2), d(7)));
			new JunctionRailRoad(cell(4), RailPattern.getJunction(d(2), d(5), d(6)));
			SlopeRailRoad.createSlope(new Location(2, 5, 1), d(2));
			save();
		}

		[Fact]
		public void saveWritesEachRail()
		{
			saveSample();
			string dxf = File.ReadAllText("rail.dxf");
			Assert.Equal(5, dxf.Split('\n').Count(l => l == "POLYLINE" || l == "LINE"));
			// The straight rail: from the middle of its north side through the centre to the south.
			Assert.Contains("10\n2.5\n20\n-2\n30\n0\n0\nVERTEX\n8\nRAIL\n10\n2.5\n20\n-2.5\n30\n0\n0\nVERTEX\n8\nRAIL\n10\n2.5\n20\n-3\n", dxf);
			Assert.EndsWith("0\nEOF\n", dxf);
		}

		[Fact]
		public void loadLaysTheRailsAtTheOffset()
		{
			saveSample();
			load(5, 6);
			Assert.Equal(0x11, bits(7, 8, 1));
			Assert.Equal(0x84, bits(8, 8, 1));
			Assert.Equal(0x64, bits(9, 8, 1));
			Assert.IsType<JunctionRailRoad>(voxel(9, 8, 1).railRoad);
			SlopeRailRoad foot = (SlopeRailRoad)voxel(7, 11, 1).railRoad;
			Assert.Equal(2, foot.climbDir.index);
			Assert.Equal(3, ((SlopeRailRoad)voxel(10, 11, 2).railRoad).level);
			Assert.Equal(0, bits(2, 2, 1));
		}

		[Fact]
		public void execWritesTheFileItIsGiven()
		{
			RailToDXF.exec(new StringBuilder("named.dxf"));
			Assert.True(File.Exists("named.dxf"));
			Assert.False(File.Exists("rail.dxf"));
		}

		[Fact]
		public void loadWithoutDrawingShowsNoForm()
		{
			click("線路データ読込");
			Assert.Empty(Application.OpenForms.OfType<PositionForm>());
		}

		[Fact]
		public void cancelLaysNothing()
		{
			saveSample();
			((Button)openForm().Controls["btnCancel"]).PerformClick();
			Assert.Empty(Application.OpenForms.OfType<PositionForm>());
			Assert.Equal(0, bits(2, 2, 1));
		}

		// At x + 13 only the straight rail stays inside the 16 cells; the rest is skipped.
		[Fact]
		public void railsOutsideTheWorldAreSkipped()
		{
			saveSample();
			load(13, 0);
			Assert.Equal(0x11, bits(15, 2, 1));
			Assert.Equal(0, bits(15, 5, 1));
		}

		[Fact]
		public void railSharperThan135DegreesIsNotLaid()
		{
			new SingleRailRoad(cell(2), RailPattern.get(d(0), d(2)));
			new SingleRailRoad(cell(3), RailPattern.get(d(0), d(3)));
			save();
			load(0, 0);
			Assert.Equal(0, bits(2, 2, 1));
			Assert.Equal(0x09, bits(3, 2, 1));
		}

		// A lone line drawn by hand gives its cell one direction, which is no rail.
		[Fact]
		public void loneLineLaysNoRail()
		{
			File.WriteAllText("rail.dxf", "0\nLINE\n8\nRAIL\n10\n1.5\n20\n-1.5\n30\n0\n11\n1.5\n21\n-1\n31\n0\n0\nEOF\n");
			load(0, 0);
			Assert.Equal(0, bits(1, 1, 1));
		}
	}
}
