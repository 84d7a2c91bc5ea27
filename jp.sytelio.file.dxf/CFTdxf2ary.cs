/*
 * Binds one native DLL function that fills two caller-sized byte grids from three dimensions and a
 * sea level.
 */
using System.Runtime.InteropServices;

namespace jp.sytelio.file.dxf
{
	/// <summary>
	/// CFTdxf2aryのDLLマップ
	/// </summary>
	class CFTdxf2ary
	{
		[DllImport("FTary2dxf.dll", EntryPoint="?FTdxf2ary@@YAHPAE0HHHH@Z")]
		public static extern int FTdxf2ary(byte[] ptn, byte[] typ, int x, int y, int z, int nSeaLevel);
	}
}
