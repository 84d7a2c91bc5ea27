/*
 * Adds a menu item that imports track into the world from a native grid export. The click handler
 * reads the world size, scans every world cell to size two byte grids in Location coordinates, and
 * has the native call fill them. If the call returns nonzero, it opens a position form. That form
 * later calls exec with an X/Y offset. exec closes the form and walks the grids: it lays slopes
 * where the type grid is set, and single rails or junctions from the direction bits of the pattern
 * grid. The sizes, grids and form are shared fields, so exec depends on onClick having run first.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using freetrain.world.rail;
using freetrain.world;
using freetrain.contributions.others;

namespace jp.sytelio.file.dxf
{
	/// <summary>
	/// DXFToRail の概要の説明です。
	/// </summary>
	public class DXFToRail:MenuContribution
	{
		/// <summary>
		/// World dimensions, copied from World.world.size by renewLZYX.
		/// </summary>
		public int m_wz;
		public int m_wy;
		public int m_wx;

		/// <summary>
		/// Grid dimensions: one more than the largest Location coordinate that any world cell maps
		/// to.
		/// </summary>
		public int m_lz;
		public int m_ly;
		public int m_lx;

		public int m_my;
		public int m_mx;

		public byte[] m_ptn;		// 線路接続パターングリッド
		public byte[] m_typ;		// 立体交差、斜面タイプグリッド

		private PositionForm m_form;// PositionFormのインスタンス

		public DXFToRail(XmlElement e) : base(e)
		{
		}

		public override void mergeMenu(MainMenu containerMenu)
		{
			// 先頭のメニューに「線路データ読込」メニューを追加
			MenuItem item = new MenuItem("線路データ読込", new EventHandler(onClick));
			containerMenu.MenuItems[0].MenuItems.Add(item);
		}

		/// <summary>
		/// Adding one turns the largest index into a count; for example, a largest lo.x of 9 gives
		/// m_lx 10.
		/// </summary>
		private void renewLZYX()
		{
			//	World用LZYX
			m_wz=World.world.size.z;
			m_wy=World.world.size.y;
			m_wx=World.world.size.x;
			//	Location用LZYX
			m_lz=0;
			m_ly=0;
			m_lx=0;
			// LocationのLZYXをセット
			// World座標
			for(int z=0;z<m_wz;z++)
			{
				for(int y=0;y<m_wy;y++)
				{
					for(int x=0;x<m_wx;x++)
					{
						// 対応するLocation座標を得る
						Location lo=World.world.toXYZ(x,y,z);
						if(m_lz < lo.z)
						{
							m_lz=lo.z;
						}
						if(m_ly < lo.y)
						{
							m_ly=lo.y;
						}
						if(m_lx < lo.x)
						{
							m_lx=lo.x;
						}
					}
				}
			}
			m_lz++;
			m_ly++;
			m_lx++;
		}

		// BITサーチ
		private int searchBit(byte bt, int si)
		{
			for(int i=si;i < 8;i++)
			{
				if(((bt >> i) & 0x1) > 0)
				{
					return i;
				}
			}
			return(-1);
		}

		private void onClick(object sender, System.EventArgs e)
		{
			// 線路地図取得、LZYX取得
			renewLZYX();
			// Both grids are flat arrays in z, then y, then x order, sized to the Location
			// dimensions just computed.
			m_ptn = new byte[m_lz*m_ly*m_lx];
			m_typ = new byte[m_lz*m_ly*m_lx];
			// A zero result ends the import before any form is shown.
			if(CFTdxf2ary.FTdxf2ary(m_ptn, m_typ,  m_lx, m_ly, m_lz, World.world.waterLevel)==0)
			{
				return;
			}

			m_form=new PositionForm(this);
			m_form.Show();			
		}

		public void exec(int vx, int vy)
		{
			m_form.Close();
			for(int tz=0;tz < m_lz;tz++)
			{
				for(int ty=0;ty < m_ly;ty++)
				{
					for(int tx=0;tx < m_lx;tx++)
					{
						// Flat index; with m_ly 4 and m_lx 5, cell (tx 2, ty 1, tz 3) maps to 3*20
						// + 1*5 + 2 = 67.
						int n=tz*m_ly*m_lx + ty*m_lx + tx;
						byte bt=m_ptn[n];
						if(bt !=0)
						{
							Location lo=new Location(tx+vx, ty+vy, tz);
							if(World.world.isOutsideWorld(lo))
							{
								continue;
							}
							// A nonzero type value minus one is a direction index, and the pattern
							// bits of that cell are then ignored.
							if(m_typ[n] > 0)
							{
								// 立体交差
								Direction d=Direction.get(m_typ[n]-1);
								if(SlopeRailRoad.canCreateSlope(lo,d))
								{
									SlopeRailRoad.createSlope(lo,d);
								}						
							}
							else
							{
								// 線路敷設
								int fi=searchBit(bt,0);
								int se=searchBit(bt,fi+1);
								// 方向が一つだけなら線路にならないので無視する
								if(se < 0)
								{
									continue;
								}
								int th=searchBit(bt,se+1);
								// 指定場所を得る
								TrafficVoxel v = TrafficVoxel.getOrCreate(lo);
								if(v==null)
								{
									continue;
								}							
								// 直線なら
								Direction f=Direction.get(fi);
								Direction s=Direction.get(se);
								if(th < 0)
								{
									// fi,se間の角度が135度未満なら無視する
									if(Direction.angle(f,s) < 3)
									{
										continue;
									}
									RailPattern pattern = RailPattern.get(f, s);
									new SingleRailRoad(v, pattern);
								}
								else
								{
									// 分岐
									Direction t=Direction.get(th);
									RailPattern pattern = RailPattern.getJunction(f,s,t);
									new JunctionRailRoad(v, pattern);
								}
							}
						}
					}
				}
			}
		}
	}
}
