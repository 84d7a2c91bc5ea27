/*
 * Builds in code a small dialog that shows the world and Location sizes held by DXFToRail. It also
 * offers two text boxes, both starting at 0, for the import start X and Y. Run parses both values
 * and hands them to DXFToRail.exec, which closes this form and lays the track. Cancel only closes
 * the form. DXFToRail must have filled its size fields before construction, because the label text
 * is read only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jp.sytelio.file.dxf
{
	/// <summary>
	/// PositionForm の概要の説明です。
	/// </summary>
	public class PositionForm:Form
	{
		private System.Windows.Forms.TextBox tbxXPos;
		private System.Windows.Forms.TextBox tbxYPos;
		private System.Windows.Forms.Button btnSubmit;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Receives exec; its size fields must already be set when the constructor builds the
		/// label.
		/// </summary>
		private DXFToRail m_dtr;	// 親となるDXFToRailクラスのインスタンス

		public PositionForm(DXFToRail obj)
		{
			m_dtr=obj;
			
			Size=new System.Drawing.Size(250, 250);
			Text="取り込み位置";

			Label lbSt=new Label();
			lbSt.Location=new System.Drawing.Point(12, 12);
			lbSt.Name="lbSt";
			lbSt.Size=new System.Drawing.Size(220, 80);
			// The label is built once and is not refreshed if the world changes while the form is
			// open.
			lbSt.Text="現在マップ情報\n　Worldマップサイズ X="+m_dtr.m_wx+" Y="+m_dtr.m_wy+"\n　Locationマップサイズ X="+m_dtr.m_lx+" Y="+m_dtr.m_ly;
			Controls.Add(lbSt);

			Label lbPo=new Label();
			lbPo.Location=new System.Drawing.Point(12, 96);
			lbPo.Name="lbPo";
			lbPo.Size=new System.Drawing.Size(100, 16);
			lbPo.Text="取り込み開始位置";
			Controls.Add(lbPo);

			Label lbXP=new Label();
			lbXP.Location=new System.Drawing.Point(24, 114);
			lbXP.Name="lbXP";
			lbXP.Size=new System.Drawing.Size(20, 16);
			lbXP.Text="X=";
			Controls.Add(lbXP);
			
			// Values are added to the grid x and y in exec, so 0 places grid cell (0,0) at
			// Location (0,0); z gets no offset.
			tbxXPos=new TextBox();
			tbxXPos.Location=new System.Drawing.Point(48, 112);
			tbxXPos.Name="tbxXPos";
			tbxXPos.Size=new System.Drawing.Size(32, 20);
			tbxXPos.Text="0";
			Controls.Add(tbxXPos);

			Label lbYP=new Label();
			lbYP.Location=new System.Drawing.Point(104, 114);
			lbYP.Name="lbYP";
			lbYP.Size=new System.Drawing.Size(20, 16);
			lbYP.Text="Y=";
			Controls.Add(lbYP);
			
			tbxYPos=new TextBox();
			tbxYPos.Location=new System.Drawing.Point(128, 112);
			tbxYPos.Name="tbxYPos";
			tbxYPos.Size=new System.Drawing.Size(32, 20);
			tbxYPos.Text="0";
			Controls.Add(tbxYPos);


			// No Size is set, so both buttons keep the default button size.
			btnSubmit=new Button();
			btnSubmit.Location=new System.Drawing.Point(20, 160);
			btnSubmit.Name="btnSubmit";
			btnSubmit.Text="実行";
			Controls.Add(btnSubmit);
			btnSubmit.Click+=new System.EventHandler(onClick_btnSubmit);

			btnCancel=new Button();
			btnCancel.Location=new System.Drawing.Point(120, 160);
			btnCancel.Name="btnCancel";
			btnCancel.Text="中止";
			Controls.Add(btnCancel);
			btnCancel.Click+=new System.EventHandler(onClick_btnCancel);
		}
		/// <summary>
		/// Negative values parse and are passed on; cells shifted outside the world are skipped in
		/// exec.
		/// </summary>
		private void onClick_btnSubmit(object sender,System.EventArgs e)
		{
			// The text boxes must hold whole numbers; on empty or other text the form stays open.
			int x,y;
			if(!int.TryParse(tbxXPos.Text,out x) || !int.TryParse(tbxYPos.Text,out y))
			{
				return;
			}
			// exec closes this form itself before laying any track.
			m_dtr.exec(x,y);
		}
		private void onClick_btnCancel(object sender,System.EventArgs e)
		{
			// Closes without laying track; the filled grids stay in DXFToRail.
			Close();
		}
	}

}
