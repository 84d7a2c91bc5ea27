/*
 * Adds a rail-data save item to the first top-level menu and, on click or through exec, writes the
 * world's rail layout to a native DLL export. exec first calls renewLZYX, which sets the static
 * world and converted-coordinate bounds that size the arrays and compute every index. It then
 * fills one byte per converted cell with a rail-direction bitmask and a slope code, counting rail
 * cells as it goes, and hands everything to the native call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using freetrain.world;
using freetrain.world.rail;
using freetrain.contributions.others;

namespace jp.sytelio.file.dxf
{
	internal class CFTary2dxf
	{
		/// <summary>
		/// The entry point is the export's mangled name; sFileName is passed through unchanged.
		/// </summary>
		[DllImport("FTary2dxf.dll", EntryPoint = "?FTary2dxf@@YAHPAE0HHHHHPAD@Z")]
		public extern static int	FTary2dxf(byte[] ptn, byte[] typ, int nCount, int x, int y, int z, int nSeaLevel, StringBuilder sFileName);
	}

	/// <summary>
	/// 鉄道マップデータ保存
	/// </summary>
	public class RailToDXF : MenuContribution
	{
		private static int m_wz, m_wy, m_wx;										// 最大値+1
		private static int m_lz, m_ly, m_lx;										// 変換後座標の最大値+1
		
		public RailToDXF(XmlElement e) : base(e) {}

		public override void mergeMenu( MainMenu containerMenu ) {
			//		メインメニューに追加(選択肢を追加)する
			MenuItem cmd = new MenuItem("線路データ保存", new EventHandler( onClick ) );
			// FreeTrain をフォルダでメニュー位置を決める。
			containerMenu.MenuItems[0].MenuItems.Add( cmd );
		}

		/// <summary>
		/// Scans every world cell through toXYZ and keeps the largest converted coordinate per
		/// axis, then adds one so the maximum index fits; a largest loc.x of 9 gives m_lx 10.
		/// </summary>
		private static void renewLZYX() {
			World	w = World.world;
			m_wz = w.size.z;	m_wy = w.size.y;	m_wx = w.size.x;
			m_lz = 0;	m_ly = 0;	m_lx = 0;
			for( int z = 0; z < m_wz; z++ ) {
				for( int y = 0; y < m_wy; y++ ) {
					for( int x = 0; x < m_wx; x++ ) {
						Location	loc = w.toXYZ( x, y, z );
						if( m_lz < loc.z )	m_lz = loc.z;				// 最大値+1の関係で注意が必要。
						if( m_ly < loc.y )	m_ly = loc.y;
						if( m_lx < loc.x )	m_lx = loc.x;
					}
				}
			}
			m_lz++;		m_ly++;		m_lx++;
		}

		private void onClick(object sender, EventArgs e) {
			// The menu path passes no file name to the native call.
			exec( null );
		}

		public static void exec(StringBuilder sFileName) {
			renewLZYX();
			byte[]	ptn	= new byte[m_lz * m_ly * m_lx];
			byte[]	typ	= new byte[m_lz * m_ly * m_lx];
			int		iC		= 0;

			for( int z = 0; z < m_wz; z++ ) {
				for( int y = 0; y < m_wy; y++ ) {
					for( int x = 0; x < m_wx; x++ ) {
						Location	loc		= World.world.toXYZ( x,y,z );
						Voxel	voxel	= World.world[loc];
						// Flat index ordered z, then y, then x in converted coordinates.
						int		idx		= loc.z * m_ly * m_lx + loc.y * m_lx + loc.x;
						if( voxel is TrafficVoxel ) {
							TrafficVoxel traffic = (TrafficVoxel)voxel;
							if( traffic.railRoad != null ) {
								// typ は最低値を1にして上に上る向きを値で示す。
								if( traffic.railRoad is SlopeRailRoad ) {
									SlopeRailRoad r = (SlopeRailRoad)traffic.railRoad;
									// Raised slope levels are skipped, leaving both bytes zero.
									if( r.level > 0 )	continue;
									typ[idx] = (byte)( r.climbDir.index + 1 );
								}
								RailPattern	p = traffic.railRoad.getPattern();
								// Bit i marks rail direction i; j counts rails, so iC gains one
								// per rail cell plus one more when a third rail appears.
								for( int i = 0,j = 0; i < 8; i++ ) {
									if( p.hasRail( i ) ) {
										ptn[idx] |= (byte)( 1 << i );
										if( ++j == 3 )	iC++;
									}
								}	iC++;
							}
						}
					}
				}
			}
			CFTary2dxf.FTary2dxf( ptn, typ, iC, m_lx, m_ly, m_lz, World.world.waterLevel, sFileName );
		}
	}
}
