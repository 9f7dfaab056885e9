/*
 * Wizard form, run inside AutoCAD, that gathers settings for splitting drawings and then hands off
 * to SeperateClass for the export. The constructor restores earlier choices from an info.xml
 * settings file in the user's application-data folder (XMLToForm). btnFinished_Click writes the
 * current choices back (LoadXML) before ExportDrawings is called. Three tab pages are stepped
 * through with nextButton_Click and btnLast_Click, and curIndex records the step. In text mode,
 * each picked name lives both as a dataGridView1 row and as a textNameList record, linked by the
 * text itself. In attribute mode, a picked block's attribute tags fill dataGridView2 and
 * AttrNameDic.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GlobalClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.CompilerServices;
 namespace syteria { public class FormSepDWG2 : Form { [MethodImpl(MethodImplOptions.NoInlining)]public FormSepDWG2(DateTime openedAt)
		{
			// usePt1 and usePt2 both start at the origin. GetTextName reads two equal points as
			// "no frame picked yet".
			textNameList = new List<recText>();
			usePt1 = default(Point3d);
			usePt2 = default(Point3d);
			// With XmlResolver set to null, loading the settings file does not fetch external
			// resources it refers to.
			XMLManage = new XmlDocument { XmlResolver = null };
			blockName = "";
			objectID = ObjectId.Null;
			outTextID = ObjectId.Null;
			layoutID = ObjectId.Null;
			xrefID = ObjectId.Null;
			blockID = ObjectId.Null;
			// Step 1 is tabPage3. nextButton_Click and btnLast_Click keep curIndex between 1 and
			// 3.
			curIndex = 1;
			AttrNameDic = new SortedList<string, string>();
			// Controls must exist before XMLToForm runs, because it writes saved values straight
			// into them.
			InitializeComponent();
			// startTime is the reference point for the session length logged in
			// FormSepDWG2_FormClosing.
			startTime = openedAt;
			XMLToForm();
		}

		/// <summary>
		/// Opens GlobalVeri.filePath with the shell's default program if that file exists.
		/// Otherwise the click does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void FormSepDWG2_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			if (File.Exists(GlobalVeri.filePath))
			{
				Process.Start(GlobalVeri.filePath);

			}
		}

		/// <summary>
		/// Clears the target name of the selected dataGridView1 row, both in cell 2 and in every
		/// textNameList record whose text equals the row's cell 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnDelChName_Click(object sender, EventArgs e)
		{
			if (this.dataGridView1.CurrentCell == null)
			{
				MessageBox.Show("请选择一个名称");
				this.dataGridView1.Focus();
				return;
			}
			DataGridViewRow dataGridViewRow = this.dataGridView1.Rows[this.dataGridView1.CurrentCell.RowIndex];
			dataGridViewRow.Cells[2].Value = "";
			for (int i = 0; i < this.textNameList.Count; i++)
			{
				recText recText = this.textNameList[i];
				if (recText.textContent == dataGridViewRow.Cells[0].Value.ToString())
				{
					recText.imeName = "";
				}
			}
		}

		/// <summary>
		/// The elapsed time is truncated to whole seconds by the int cast, so 95.8 s is sent as 95.
		/// The member call is used when GlobalVeri.ucId is non-empty, and the guest call otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void FormSepDWG2_FormClosing(object sender, FormClosingEventArgs e)
		{
			TimeSpan timeSpan = DateTime.Now.Subtract(this.startTime);
			netInterfcae netInterfcae = new netInterfcae();
			if (GlobalVeri.ucId != "")
			{
				netInterfcae.sendLogTime((int)timeSpan.TotalSeconds);
				return;
			}
			netInterfcae.sendLogTimeGuest((int)timeSpan.TotalSeconds);
		}

		/// <summary>
		/// Refuses to run while dataGridView1 has rows, so a scan never mixes with rows already
		/// shown. The picked records then each get a row with only the name cell filled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnScanNames_Click(object sender, EventArgs e)
		{
			if (this.dataGridView1.Rows.Count > 0)
			{
				MessageBox.Show("请先清空列表，再添加");
				return;
			}
			// The form is hidden so the editor prompts in GetTextNameList can take clicks in the
			// drawing.
			this.Hide();
			this.textNameList = this.GetTextNameList();
			for (int i = 0; i < this.textNameList.Count; i++)
			{
				recText recText = this.textNameList[i];
				int index = this.dataGridView1.Rows.Add();
				DataGridViewRow dataGridViewRow = this.dataGridView1.Rows[index];
				dataGridViewRow.Cells[0].Value = recText.textContent;
			}
			this.fromloadSuc = true;
			base.Show();
		}

		/// <summary>
		/// Both a grid row and an item in lsvOutPutTextName must be selected. The item's text
		/// becomes cell 2 of the row and the imeName of each record with the same text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnEditMap_Click(object sender, EventArgs e)
		{
			if (this.dataGridView1.CurrentCell == null)
			{
				MessageBox.Show("请选择一个名称");
				this.dataGridView1.Focus();
				return;
			}
			if (this.lsvOutPutTextName.SelectedItems.Count < 1)
			{
				MessageBox.Show("请选择一个图块名");
				this.lsvOutPutTextName.Focus();
				return;
			}
			DataGridViewRow dataGridViewRow = this.dataGridView1.Rows[this.dataGridView1.CurrentCell.RowIndex];
			dataGridViewRow.Cells[2].Value = this.lsvOutPutTextName.SelectedItems[0].Text;
			for (int i = 0; i < this.textNameList.Count; i++)
			{
				recText recText = this.textNameList[i];
				if (recText.textContent == dataGridViewRow.Cells[0].Value.ToString())
				{
					recText.imeName = this.lsvOutPutTextName.SelectedItems[0].Text;
				}
			}
		}

		/// <summary>
		/// Runs the interactive capture of placeholder names. First the user picks the two corners
		/// of a frame. Then, in a loop, the user picks a text, rejected if outside the frame or
		/// already taken, and two corners of its placeholder area, which are stored as fractions of
		/// the frame. Cancelling any prompt ends the loop and returns what was collected so far.
		/// Cancelling either frame prompt returns an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private List<recText> GetTextNameList()
		{
			List<recText> list = new List<recText>();
			Database workingDatabase = HostApplicationServices.WorkingDatabase;
			Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			using (Transaction transaction = workingDatabase.TransactionManager.StartTransaction())
			{
				PromptPointOptions promptPointOptions = new PromptPointOptions("选择图框的左下角:");
				PromptPointResult firstPick = editor.GetPoint(promptPointOptions);
				if (firstPick.Status == PromptStatus.OK)
				{
					Point3d firstCorner = firstPick.Value;
					PromptCornerOptions promptCornerOptions = new PromptCornerOptions("选择右上角:", firstCorner);
					PromptPointResult secondPick = editor.GetCorner(promptCornerOptions);
					if (secondPick.Status == PromptStatus.OK)
					{
						Point3d secondCorner = secondPick.Value;
						// The corners are normalised so frameMin is lower-left and frameMax
						// upper-right whatever order they were picked in. Z is flattened to 0.
						Point3d frameMin = new Point3d(Math.Min(firstCorner.X, secondCorner.X), Math.Min(firstCorner.Y, secondCorner.Y), 0.0);
						Point3d frameMax = new Point3d(Math.Max(firstCorner.X, secondCorner.X), Math.Max(firstCorner.Y, secondCorner.Y), 0.0);
						this.usePt1 = frameMin;
						this.usePt2 = frameMax;
						// If both corners share an X or a Y, the width or height is 0, and the
						// fractions below become infinite or NaN instead of throwing.
						double frameWidth = frameMax.X - frameMin.X;
						double frameHeight = frameMax.Y - frameMin.Y;
						bool picking = true;
						PromptEntityOptions promptEntityOptions = new PromptEntityOptions("选择名称文字:");
						promptEntityOptions.SetRejectMessage("\n请选择文字");
						// Passing false to AddAllowedClass admits classes derived from MText and
						// DBText as well as the exact types.
						promptEntityOptions.AddAllowedClass(typeof(MText), false);
						promptEntityOptions.AddAllowedClass(typeof(DBText), false);
						while (picking)
						{
							PromptEntityResult textPick = editor.GetEntity(promptEntityOptions);
							if (textPick.Status == PromptStatus.OK)
							{
								Entity entity = (Entity)transaction.GetObject(textPick.ObjectId, OpenMode.ForRead, false);
								// The test uses the point the user clicked, not the text's
								// insertion point, and a click exactly on the frame edge counts as
								// inside. With frame (100,200)-(500,500), a click at (500,350) is
								// accepted and one at (501,350) is refused.
								if (textPick.PickedPoint.X > frameMax.X || textPick.PickedPoint.X < frameMin.X || textPick.PickedPoint.Y > frameMax.Y || textPick.PickedPoint.Y < frameMin.Y)
								{
									editor.WriteMessage("\n请选择图框内的名称");
									// The options are rebuilt with the normal prompt, so the next
									// pick after a refusal is asked the same way as the first.
									promptEntityOptions = new PromptEntityOptions("选择名称文字:");
									promptEntityOptions.SetRejectMessage("\n请选择文字");
									promptEntityOptions.AddAllowedClass(typeof(MText), false);
									promptEntityOptions.AddAllowedClass(typeof(DBText), false);
								}
								else
								{
									recText recText = new recText();
									string text = "";
									if (entity is MText)
									{
										MText mText = (MText)entity;
										// MText.Text is the text without its formatting codes, so
										// the names compared and saved are plain strings.
										text = mText.Text;
									}
									else if (entity is DBText)
									{
										DBText dBText = (DBText)entity;
										text = dBText.TextString;
									}
									bool listed = false;
									int i = 0;
									// Duplicates are found by exact string comparison against the
									// records gathered in this call only.
									while (i < list.Count)
									{
										if (list[i].textContent == text)
										{
											listed = true;
											break;
										}
										i++;
									}
									if (listed)
									{
										// The prompt changes to say the text is already taken, and
										// the loop asks again.
										promptEntityOptions = new PromptEntityOptions("已有此占位文字，重新选择:");
										promptEntityOptions.SetRejectMessage("\n请选择文字");
										promptEntityOptions.AddAllowedClass(typeof(MText), false);
										promptEntityOptions.AddAllowedClass(typeof(DBText), false);
									}
									else
									{
										recText.textContent = text;
										PromptPointOptions promptPointOptions2 = new PromptPointOptions("选择此管线占位开始位置:");
										PromptPointResult startPick = editor.GetPoint(promptPointOptions2);
										if (startPick.Status == PromptStatus.OK)
										{
											Point3d areaStart = startPick.Value;
											PromptCornerOptions promptCornerOptions2 = new PromptCornerOptions("选择管线占位结束位置:", areaStart);
											PromptPointResult endPick = editor.GetCorner(promptCornerOptions2);
											if (endPick.Status == PromptStatus.OK)
											{
												Point3d areaEnd = endPick.Value;
												Point3d areaMin = new Point3d(Math.Min(areaStart.X, areaEnd.X), Math.Min(areaStart.Y, areaEnd.Y), 0.0);
												Point3d areaMax = new Point3d(Math.Max(areaStart.X, areaEnd.X), Math.Max(areaStart.Y, areaEnd.Y), 0.0);
												// The area corners become fractions of the frame.
												// With frame (100,200)-(500,500) (width 400, height
												// 300) and area (150,260)-(250,320), the fractions
												// are minScaleX 0.125, minScaleY 0.2, maxScaleX
												// 0.375 and maxScaleY 0.4. An area reaching past the
												// frame gives values below 0 or above 1, since
												// nothing clamps them.
												recText.minScaleX = (areaMin.X - frameMin.X) / frameWidth;
												recText.minScaleY = (areaMin.Y - frameMin.Y) / frameHeight;
												recText.maxScaleX = (areaMax.X - frameMin.X) / frameWidth;
												recText.maxScaleY = (areaMax.Y - frameMin.Y) / frameHeight;
												list.Add(recText);
											}
											else
											{
												// Cancelling the second area corner drops this text
												// but keeps the records added earlier.
												picking = false;
											}
										}
										else
										{
											picking = false;
										}
									}
								}
							}
							else
							{
								picking = false;
							}
						}
					}
				}
			}
			// Only read access was used, so ending the transaction without Commit leaves the
			// drawing unchanged.
			return list;
		}

		/// <summary>
		/// Single-pick form of GetTextNameList, used to replace one row's name. It reuses the frame
		/// in usePt1/usePt2 and checks duplicates against dataGridView1's cell 0 values. It stops
		/// after the first accepted text. It returns a record without text content if the user
		/// cancels, and null if anything throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private recText GetTextName()
		{
			recText result;
			try
			{
				recText recText = new recText();
				Database workingDatabase = HostApplicationServices.WorkingDatabase;
				Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
				using (Transaction transaction = workingDatabase.TransactionManager.StartTransaction())
				{
					// The frame comes from usePt1/usePt2, which GetTextNameList sets. Until a scan
					// has run in this session (the mapping was restored from the settings) both are
					// still the origin, so the frame is asked for here first.
					if (this.usePt1 == this.usePt2)
					{
						PromptPointResult firstPick = editor.GetPoint(new PromptPointOptions("选择图框的左下角:"));
						if (firstPick.Status != PromptStatus.OK)
						{
							// A record whose text was never set is returned.
							// dataGridView1_CellContentClick applies a result only if its
							// textContent is not null.
							return recText;
						}
						PromptPointResult secondPick = editor.GetCorner(new PromptCornerOptions("选择右上角:", firstPick.Value));
						if (secondPick.Status != PromptStatus.OK)
						{
							return recText;
						}
						// Storing the normalised corners lets later replacements reuse this frame
						// without asking again.
						this.usePt1 = new Point3d(Math.Min(firstPick.Value.X, secondPick.Value.X), Math.Min(firstPick.Value.Y, secondPick.Value.Y), 0.0);
						this.usePt2 = new Point3d(Math.Max(firstPick.Value.X, secondPick.Value.X), Math.Max(firstPick.Value.Y, secondPick.Value.Y), 0.0);
					}
					double frameWidth = this.usePt2.X - this.usePt1.X;
					double frameHeight = this.usePt2.Y - this.usePt1.Y;
					bool picking = true;
					PromptEntityOptions promptEntityOptions = new PromptEntityOptions("选择名称文字:");
					promptEntityOptions.SetRejectMessage("\n请选择文字");
					promptEntityOptions.AddAllowedClass(typeof(MText), false);
					promptEntityOptions.AddAllowedClass(typeof(DBText), false);
					while (picking)
					{
						PromptEntityResult textPick = editor.GetEntity(promptEntityOptions);
						if (textPick.Status == PromptStatus.OK)
						{
							Entity entity = (Entity)transaction.GetObject(textPick.ObjectId, OpenMode.ForRead, false);
							if (textPick.PickedPoint.X > this.usePt2.X || textPick.PickedPoint.X < this.usePt1.X || textPick.PickedPoint.Y > this.usePt2.Y || textPick.PickedPoint.Y < this.usePt1.Y)
							{
								editor.WriteMessage("\n请选择图框内的名称");
								promptEntityOptions = new PromptEntityOptions("选择名称文字:");
								promptEntityOptions.SetRejectMessage("\n请选择文字");
								promptEntityOptions.AddAllowedClass(typeof(MText), false);
								promptEntityOptions.AddAllowedClass(typeof(DBText), false);
							}
							else
							{
								recText picked = new recText();
								string text = "";
								if (entity is MText)
								{
									MText mText = (MText)entity;
									text = mText.Text;
								}
								else if (entity is DBText)
								{
									DBText dBText = (DBText)entity;
									text = dBText.TextString;
								}
								bool listed = false;
								int i = 0;
								// Every grid row is compared, including the row being replaced, so
								// picking that row's own text again is refused. Equals(object,
								// object) lets a cell that holds null match no picked text.
								while (i < this.dataGridView1.Rows.Count)
								{
									if (Equals(this.dataGridView1.Rows[i].Cells[0].Value, text))
									{
										listed = true;
										break;
									}
									i++;
								}
								if (listed)
								{
									promptEntityOptions = new PromptEntityOptions("已有此占位文字，重新选择:");
									promptEntityOptions.SetRejectMessage("\n请选择文字");
									promptEntityOptions.AddAllowedClass(typeof(MText), false);
									promptEntityOptions.AddAllowedClass(typeof(DBText), false);
								}
								else
								{
									picked.textContent = text;
									PromptPointOptions promptPointOptions = new PromptPointOptions("选择此管线占位开始位置:");
									PromptPointResult startPick = editor.GetPoint(promptPointOptions);
									if (startPick.Status == PromptStatus.OK)
									{
										Point3d areaStart = startPick.Value;
										PromptCornerOptions promptCornerOptions = new PromptCornerOptions("选择管线占位结束位置:", areaStart);
										PromptPointResult endPick = editor.GetCorner(promptCornerOptions);
										if (endPick.Status == PromptStatus.OK)
										{
											Point3d areaEnd = endPick.Value;
											Point3d areaMin = new Point3d(Math.Min(areaStart.X, areaEnd.X), Math.Min(areaStart.Y, areaEnd.Y), 0.0);
											Point3d areaMax = new Point3d(Math.Max(areaStart.X, areaEnd.X), Math.Max(areaStart.Y, areaEnd.Y), 0.0);
											picked.minScaleX = (areaMin.X - this.usePt1.X) / frameWidth;
											picked.minScaleY = (areaMin.Y - this.usePt1.Y) / frameHeight;
											picked.maxScaleX = (areaMax.X - this.usePt1.X) / frameWidth;
											picked.maxScaleY = (areaMax.Y - this.usePt1.Y) / frameHeight;
											// The accepted record replaces the empty default, and
											// the loop ends after this single success.
											recText = picked;
											picking = false;
										}
										else
										{
											picking = false;
										}
									}
									else
									{
										picking = false;
									}
								}
							}
						}
						else
						{
							picking = false;
						}
					}
				}
				result = recText;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Column 1 is the button column. Its click re-picks the name for that row, replaces the
		/// textNameList record that carries the row's current text, and then puts the new text into
		/// cell 0. If no record matches, only the grid cell changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 1)
			{
				this.Hide();
				recText recText = this.GetTextName();
				this.Show();
				if (recText.textContent != null)
				{
					for (int i = 0; i < this.textNameList.Count; i++)
					{
						if (this.textNameList[i].textContent == this.dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString())
						{
							// The new record keeps the row's target name, which cell 2 still shows.
							recText.imeName = this.textNameList[i].imeName;
							this.textNameList[i] = recText;
							break;
						}
					}
					// Cell 0 is written last because the loop above looks up the record by the old
					// value in this cell.
					this.dataGridView1.Rows[e.RowIndex].Cells[0].Value = recText.textContent;
				}
			}
		}

		/// <summary>
		/// A double-click on a name cell removes the first record with that text and then the row
		/// itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void dataGridView1_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 0)
			{
				for (int i = 0; i < this.textNameList.Count; i++)
				{
					if (this.textNameList[i].textContent == this.dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString())
					{
						this.textNameList.RemoveAt(i);
						break;
					}
				}
				// The row is removed only after the search, which reads its cell 0.
				this.dataGridView1.Rows.RemoveAt(e.RowIndex);
			}
		}

		/// <summary>
		/// Only tabPage3 is left, and it serves as wizard step 1. The other two pages are added
		/// back by nextButton_Click.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void FormSepDWG2_Load(object sender, EventArgs e)
		{
			this.TabControl1.TabPages.Remove(tabPage1);
			this.TabControl1.TabPages.Remove(tabPage2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnOuputDwg_Click(object sender, EventArgs e)
		{
			//取消，关闭
			this.Close();
		}

		/// <summary>
		/// Step 1 to 2 swaps tabPage3 for tabPage1 and enables Back. Step 2 to 3 shows only
		/// tabPage2, disables Next and enables Finish, so the export can only start from the last
		/// step. At step 3 the click does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void nextButton_Click(object sender, EventArgs e)
		{
			if (this.curIndex == 1)
			{
				this.btnLast.Enabled = true;
				this.curIndex = 2;
				// Inserting before removing keeps the tab control from ever being empty, and the
				// inserted page is selected so it shows. At step 1 the pages are [tabPage3], and
				// they become [tabPage1].
				this.TabControl1.TabPages.Insert(1, this.tabPage1);
				this.TabControl1.SelectedTab = this.tabPage1;
				this.TabControl1.TabPages.Remove(tabPage3);
				
			}
			else if (this.curIndex == 2)
			{
				this.curIndex = 3;
				this.nextButton.Enabled = false;
				this.btnFinished.Enabled = true;
				this.TabControl1.TabPages.Remove(tabPage1);
				this.TabControl1.TabPages.Remove(tabPage3);			
				// Setting Parent adds tabPage2 to TabControl1, so it becomes the one page shown.
				this.tabPage2.Parent = this.TabControl1;
			}
		}

		/// <summary>
		/// Undoes nextButton_Click one step. Step 2 returns to tabPage3 and disables Back. Step 3
		/// returns to tabPage1, enables Next again and disables Finish. At step 1 the click does
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnLast_Click(object sender, EventArgs e)
		{
			if (this.curIndex == 2)
			{
				this.curIndex = 1;
				this.btnLast.Enabled = false;
				// With only tabPage1 present, inserting at index 1 appends tabPage3 after it
				// before tabPage1 is taken out.
				this.TabControl1.TabPages.Insert(1, this.tabPage3);
				this.TabControl1.SelectedTab = this.tabPage3;
				this.TabControl1.TabPages.Remove(tabPage1);
			}
			else if (this.curIndex == 3)
			{
				this.curIndex = 2;
				this.nextButton.Enabled = true;
				this.btnFinished.Enabled = false;
				this.TabControl1.TabPages.Remove(tabPage2);
				this.tabPage1.Parent = this.TabControl1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnSetOutDir_Click(object sender, EventArgs e)
		{
			if (this.Folder_PutOut.ShowDialog() == DialogResult.OK)
			{
				this.txtOutputDir.Text = this.Folder_PutOut.SelectedPath;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnSetMbDwg_Click(object sender, EventArgs e)
		{
			// DWGName_OutNew is a SaveFileDialog, so the user may name a file that does not exist
			// yet.
			this.DWGName_OutNew.Filter = "DWG|*.dwg";
			if (this.DWGName_OutNew.ShowDialog() == DialogResult.OK)
			{
				this.txtMbDwg.Text = this.DWGName_OutNew.FileName;
			}
		}

		/// <summary>
		/// The output folder must be non-empty and must exist. Then the settings are written and
		/// the export runs. LoadXML writes only if the settings file already exists, so without it
		/// the export runs and nothing is saved.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnFinished_Click(object sender, EventArgs e)
		{
			if (this.txtOutputDir.Text == "")
			{
				Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("请输出文件路径");
				return;
			}
			if (Directory.Exists(this.txtOutputDir.Text))
			{
				this.LoadXML();
				SeperateClass seperateClass = new SeperateClass();
				seperateClass.ExportDrawings();
				MessageBox.Show("输出DWG完成");
				return;
			}
			Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("绘图文件路径不存在");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void gb_BlockList_Enter(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void dataGridView2_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// gbSetAuto and gb_BlockList share the same location and size on tabPage1, so exactly one
		/// of them is visible for the chosen mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void rdoByAttribute_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdoByAttribute.Checked)
			{
				this.gbSetAuto.Visible = true;
				this.gb_BlockList.Visible = false;
				return;
			}
			this.gbSetAuto.Visible = false;
			this.gb_BlockList.Visible = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnHelp_Click(object sender, EventArgs e)
		{
			FormHelp helpForm = new FormHelp();
			helpForm.ShowDialog();
		}

		/// <summary>
		/// Picks one block reference and takes its name from the block definition it refers to.
		/// Every attribute tag on the reference becomes a dataGridView2 row and an AttrNameDic key
		/// with an empty target. Cancelling the pick changes nothing, and the form is shown again
		/// either way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnGetCur_C3DPatternBlock_Click(object sender, EventArgs e)
		{
			this.Hide();
			Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			PromptEntityOptions promptEntityOptions = new PromptEntityOptions("请选择一个图块");
			promptEntityOptions.SetRejectMessage("请选图块");
			promptEntityOptions.AddAllowedClass(typeof(BlockReference), false);
			PromptEntityResult entity = editor.GetEntity(promptEntityOptions);
			if (entity.Status == PromptStatus.OK)
			{
				Database workingDatabase = HostApplicationServices.WorkingDatabase;
				using (Transaction transaction = workingDatabase.TransactionManager.StartTransaction())
				{
					BlockReference blockReference = (BlockReference)transaction.GetObject(entity.ObjectId, OpenMode.ForRead, false);
					BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead, false);
					this.blockName = blockTableRecord.Name;
					this.lblCurBlockName.Text = "名称：" + this.blockName;
					Autodesk.AutoCAD.DatabaseServices.AttributeCollection attributeCollection = blockReference.AttributeCollection;
					// The grid and map are cleared for every new block, so the rows are always the
					// picked block's attributes.
					this.dataGridView2.Rows.Clear();
					this.AttrNameDic.Clear();
					foreach (ObjectId attrId in attributeCollection)
					{
						AttributeReference attributeReference = (AttributeReference)transaction.GetObject(attrId, OpenMode.ForRead);
						int index = this.dataGridView2.Rows.Add();
						DataGridViewRow dataGridViewRow = this.dataGridView2.Rows[index];
						dataGridViewRow.Cells[0].Value = attributeReference.Tag;
						// SortedList.Add throws ArgumentException if two attributes on the
						// reference share a tag, and nothing in this method catches it.
						this.AttrNameDic.Add(attributeReference.Tag, "");
					}
				}
			}
			this.Show();
		}

		/// <summary>
		/// Needs a selected dataGridView2 row and a selected lsvOutputBlockList item, and maps the
		/// row's tag to that item's text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnModifyC3DPatternMap_Click(object sender, EventArgs e)
		{
			if (this.dataGridView2.CurrentCell == null)
			{
				MessageBox.Show("请选择一个名称");
				this.dataGridView2.Focus();
				return;
			}
			if (this.lsvOutputBlockList.SelectedItems.Count < 1)
			{
				MessageBox.Show("请选择一个图块名");
				this.lsvOutputBlockList.Focus();
				return;
			}
			DataGridViewRow dataGridViewRow = this.dataGridView2.Rows[this.dataGridView2.CurrentCell.RowIndex];
			dataGridViewRow.Cells[1].Value = this.lsvOutputBlockList.SelectedItems[0].Text;
			// The indexer adds the key if it is missing. This happens for rows restored by
			// XMLToForm, which fills dataGridView2 but not AttrNameDic.
			this.AttrNameDic[dataGridViewRow.Cells[0].Value.ToString()] = this.lsvOutputBlockList.SelectedItems[0].Text;
		}

		/// <summary>
		/// Clears the target of the selected attribute row, in the grid and in AttrNameDic.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnModifyPatternAttri_Click(object sender, EventArgs e)
		{
			if (this.dataGridView2.CurrentCell == null)
			{
				MessageBox.Show("请选择一个名称");
				this.dataGridView2.Focus();
				return;
			}
			DataGridViewRow dataGridViewRow = this.dataGridView2.Rows[this.dataGridView2.CurrentCell.RowIndex];
			dataGridViewRow.Cells[1].Value = "";
			this.AttrNameDic[dataGridViewRow.Cells[0].Value.ToString()] = "";
		}

		/// <summary>
		/// Restores form state from the settings file if the file exists. Any missing attribute or
		/// node, or a para1 shorter than four characters, throws. The empty catch then silently
		/// keeps whatever had been applied up to that point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void XMLToForm()
		{
			string settingsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			settingsPath += "\\KXTemp\\info.xml";
			if (File.Exists(settingsPath))
			{
				try
				{
					this.XMLManage.Load(settingsPath);
					XmlNode xmlNode = this.XMLManage.SelectSingleNode("KXTemp");
					if (xmlNode != null)
					{
						// para1 holds one character per check box, in the order checkBox2,
						// checkBox3, checkBox5, checkBox6. A '1' only ever checks a box, so "0100"
						// checks checkBox3 and leaves checkBox2 as the designer set it, which is
						// checked.
						string checkFlags = xmlNode.Attributes["para1"].Value;
						if (checkFlags[0] == '1')
						{
							this.checkBox2.Checked = true;
						}
						if (checkFlags[1] == '1')
						{
							this.checkBox3.Checked = true;
						}
						if (checkFlags[2] == '1')
						{
							this.checkBox5.Checked = true;
						}
						if (checkFlags[3] == '1')
						{
							this.checkBox6.Checked = true;
						}
						string outputDir = xmlNode.Attributes["txtOutputDir"].Value;
						string mbDwg = xmlNode.Attributes["txtMbDwg"].Value;
						this.txtOutputDir.Text = outputDir;
						this.txtMbDwg.Text = mbDwg;
						// LoadXML writes "1" for rdoOutDirect and "2" otherwise. Any value other
						// than "1" selects rdoNewDwg.
						if (xmlNode.Attributes["rdOutputToNew"].Value.Equals("1"))
						{
							this.rdoOutDirect.Checked = true;
						}
						else
						{
							this.rdoNewDwg.Checked = true;
						}
						// The saved block list is restored only when the second para1 flag, for
						// checkBox3, is set, matching the condition LoadXML uses when writing it.
						if (checkFlags[1] == '1')
						{
							XmlNodeList outNameNodes = xmlNode.SelectNodes("OutFramNamesList/outbklNameslist");
							foreach (XmlNode outNameNode in outNameNodes)
							{
								this.lbSelectedBlockList.Items.Add(outNameNode.Attributes["srcName"].Value.ToString());
							}
						}
						// OutSetting "0" restores the 按图块属性 mode and its mapping from fieldpattern, and "1"
						// restores the text mapping from MapNames. Any other value, including the
						// "" that LoadXML writes when there is nothing to map, restores neither.
						string outSetting = xmlNode.Attributes["OutSetting"].Value;
						if (outSetting == "0")
						{
							if (xmlNode.SelectSingleNode("fieldpattern") != null)
							{
								// Checking rdoByAttribute unchecks rdoByNameText in the same tab
								// page. Both CheckedChanged handlers then run, switching the group
								// boxes and disabling rdoNewDwg.
								this.rdoByAttribute.Checked = true;
								this.blockName = xmlNode.SelectSingleNode("fieldpattern").Attributes["blockname"].Value;
								this.lblCurBlockName.Text = "名称：" + this.blockName;
								XmlNodeList childNodes = xmlNode.SelectSingleNode("fieldpattern").ChildNodes;
								// Only the grid is rebuilt here. AttrNameDic stays empty until a
								// block is picked or a mapping is set.
								foreach (XmlNode xmlNode2 in childNodes)
								{
									int index = this.dataGridView2.Rows.Add();
									this.dataGridView2.Rows[index].Cells[0].Value = xmlNode2.Attributes["srcName"].Value;
									this.dataGridView2.Rows[index].Cells[1].Value = xmlNode2.Attributes["imeName"].Value;
								}
							}
						}
						else if (outSetting == "1")
						{
							if (xmlNode.SelectSingleNode("MapNames") != null)
							{
								XmlNodeList childNodes2 = xmlNode.SelectSingleNode("MapNames").ChildNodes;
								foreach (XmlNode xmlNode3 in childNodes2)
								{
									int index2 = this.dataGridView1.Rows.Add();
									this.dataGridView1.Rows[index2].Cells[0].Value = xmlNode3.Attributes["srcName"].Value;
									this.dataGridView1.Rows[index2].Cells[2].Value = xmlNode3.Attributes["imeName"].Value;
									recText recText = new recText();
									recText.textContent = xmlNode3.Attributes["srcName"].Value;
									recText.imeName = xmlNode3.Attributes["imeName"].Value;
									double minScaleX = 0.0;
									double maxScaleX = 0.0;
									double minScaleY = 0.0;
									double maxScaleY = 0.0;
									// A value that fails to parse leaves the fraction at 0.
									// Parsing uses the current culture, as does the ToString call
									// in LoadXML that wrote it.
									double.TryParse(xmlNode3.Attributes["minxscale"].Value.ToString(), out minScaleX);
									// The attribute name "miyscale" matches the one LoadXML
									// writes, so the pair must be changed together.
									double.TryParse(xmlNode3.Attributes["miyscale"].Value.ToString(), out minScaleY);
									double.TryParse(xmlNode3.Attributes["maxxscale"].Value.ToString(), out maxScaleX);
									double.TryParse(xmlNode3.Attributes["maxyscale"].Value.ToString(), out maxScaleY);
									recText.minScaleX = minScaleX;
									recText.minScaleY = minScaleY;
									recText.maxScaleX = maxScaleX;
									recText.maxScaleY = maxScaleY;
									this.textNameList.Add(recText);
								}
							}
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Writes the form state into the existing settings file and saves it. The file and its
		/// KXTemp element, with the para1, txtOutputDir, txtMbDwg, rdOutputToNew and OutSetting
		/// attributes and an OutFramNamesList child, must already be there. A missing piece throws
		/// before Save, and the empty catch then leaves the file untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void LoadXML()
		{
			string settingsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			settingsPath += "\\KXTemp\\info.xml";
			if (File.Exists(settingsPath))
			{
				try
				{
					this.XMLManage.Load(settingsPath);
					XmlNode xmlNode = this.XMLManage.SelectSingleNode("KXTemp");
					if (xmlNode != null)
					{
						// Same order that XMLToForm reads. With only checkBox2 and checkBox3
						// checked, para1 becomes "1100".
						string checkFlags = (this.checkBox2.Checked ? "1" : "0")
							+ (this.checkBox3.Checked ? "1" : "0")
							+ (this.checkBox5.Checked ? "1" : "0")
							+ (this.checkBox6.Checked ? "1" : "0");
						xmlNode.Attributes["para1"].Value = checkFlags;
						xmlNode.Attributes["txtOutputDir"].Value = this.txtOutputDir.Text;
						xmlNode.Attributes["txtMbDwg"].Value = this.txtMbDwg.Text;
						if (this.rdoOutDirect.Checked)
						{
							xmlNode.Attributes["rdOutputToNew"].Value = "1";
						}
						else
						{
							xmlNode.Attributes["rdOutputToNew"].Value = "2";
						}
						XmlNode xmlNode2 = xmlNode.SelectSingleNode("OutFramNamesList");
						// XmlNode.RemoveAll drops the node's children and also its attributes
						// before the current list is written back.
						xmlNode2.RemoveAll();
						if (this.checkBox3.Checked)
						{
							for (int i = 0; i < this.lbSelectedBlockList.Items.Count; i++)
							{
								XmlElement xmlElement = this.XMLManage.CreateElement("outbklNameslist");
								xmlElement.SetAttribute("srcName", this.lbSelectedBlockList.Items[i].Text);
								xmlNode2.AppendChild(xmlElement);
							}
						}
						// "0" is kept only when attribute mode has a picked block and at least one
						// grid row.
						string outSetting = "0";
						// rdoByAttribute is the "按图块属性" mode and is stored as "0". It becomes ""
						// when no block was picked or the grid is empty.
						if (this.rdoByAttribute.Checked)
						{
							if (this.blockName != "" && this.dataGridView2.Rows.Count > 0)
							{
								XmlNode fieldPatternNode = xmlNode.SelectSingleNode("fieldpattern");
								if (fieldPatternNode != null)
								{
									// The fieldpattern node must already exist with a blockname
									// attribute. If the node is missing, OutSetting still becomes
									// "0" but no mapping is stored.
									fieldPatternNode.Attributes["blockname"].Value = this.blockName;
									int i = 0;
									// i stays 0, so each pass removes the first child until the
									// node is empty.
									while (i < fieldPatternNode.ChildNodes.Count)
									{
										fieldPatternNode.RemoveChild(fieldPatternNode.ChildNodes[i]);
									}
									for (int j = 0; j < this.dataGridView2.Rows.Count; j++)
									{
										DataGridViewRow dataGridViewRow = this.dataGridView2.Rows[j];
										XmlElement xmlElement2 = this.XMLManage.CreateElement("ImeAttr");
										xmlElement2.SetAttribute("srcName", Convert.ToString(dataGridViewRow.Cells[0].Value));
										xmlElement2.SetAttribute("imeName", Convert.ToString(dataGridViewRow.Cells[1].Value));
										fieldPatternNode.AppendChild(xmlElement2);
									}
								}
							}
							else
							{
								outSetting = "";
							}
						}
						else if (this.textNameList.Count > 0)
						{
							XmlNode mapNamesNode = xmlNode.SelectSingleNode("MapNames");
							if (mapNamesNode != null)
							{
								int i = 0;
								while (i < mapNamesNode.ChildNodes.Count)
								{
									mapNamesNode.RemoveChild(mapNamesNode.ChildNodes[i]);
								}
								for (int j = 0; j < this.textNameList.Count; j++)
								{
									recText recText = this.textNameList[j];
									XmlElement xmlElement3 = this.XMLManage.CreateElement("ImeAttr");
									xmlElement3.SetAttribute("srcName", recText.textContent);
									xmlElement3.SetAttribute("imeName", recText.imeName);
									// Fractions are written with the current culture's ToString,
									// matching the double.TryParse in XMLToForm.
									xmlElement3.SetAttribute("minxscale", recText.minScaleX.ToString());
									xmlElement3.SetAttribute("miyscale", recText.minScaleY.ToString());
									xmlElement3.SetAttribute("maxxscale", recText.maxScaleX.ToString());
									xmlElement3.SetAttribute("maxyscale", recText.maxScaleY.ToString());
									mapNamesNode.AppendChild(xmlElement3);
								}
							}
							outSetting = "1";
						}
						else
						{
							outSetting = "";
						}
						xmlNode.Attributes["OutSetting"].Value = outSetting;
					}
					// Save also runs when the KXTemp node is absent, writing the loaded document
					// back unchanged.
					this.XMLManage.Save(settingsPath);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// rdoNewDwg can be chosen only while the name-text mode is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void rdoByNameText_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdoByNameText.Checked)
			{
				this.rdoNewDwg.Enabled = true;
				return;
			}
			this.rdoNewDwg.Enabled = false;
		}

		/// <summary>
		/// The manual block list group is visible only while checkBox3 is checked. The same flag
		/// decides whether that list is saved.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void checkBox3_CheckedChanged(object sender, EventArgs e)
		{
			if (this.checkBox3.Checked)
			{
				this.gbSetManully.Visible = true;
				return;
			}
			this.gbSetManully.Visible = false;
		}

		/// <summary>
		/// Selection is filtered to INSERT entities, which are block references. Each distinct
		/// block definition name not already in lbSelectedBlockList is appended, so selecting many
		/// references of one block adds its name once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void button9_Click(object sender, EventArgs e)
		{
			this.Hide();
			Editor editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			PromptSelectionOptions promptSelectionOptions = new PromptSelectionOptions();
			promptSelectionOptions.MessageForAdding = "请选择图块";
			Autodesk.AutoCAD.DatabaseServices.TypedValue[] filterList = new Autodesk.AutoCAD.DatabaseServices.TypedValue[]
			{
				new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Start, "INSERT")
			};
			SelectionFilter filter = new SelectionFilter(filterList);
			PromptSelectionResult selection = editor.GetSelection(promptSelectionOptions, filter);
			if (selection.Status == PromptStatus.OK)
			{
				Database workingDatabase = HostApplicationServices.WorkingDatabase;
				Transaction transaction = workingDatabase.TransactionManager.StartTransaction();
				using (transaction)
				{
					ObjectId[] objectIds = selection.Value.GetObjectIds();
					for (int i = 0; i < objectIds.Length; i++)
					{
						ObjectId objectId = objectIds[i];
						BlockReference blockReference = (BlockReference)transaction.GetObject(objectId, OpenMode.ForRead, false);
						BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead, false);
						string name = blockTableRecord.Name;
						bool listed = false;
						for (int j = 0; j < this.lbSelectedBlockList.Items.Count; j++)
						{
							if (this.lbSelectedBlockList.Items[j].Text == name)
							{
								listed = true;
								break;
							}
						}
						if (!listed)
						{
							this.lbSelectedBlockList.Items.Add(name);
						}
					}
					transaction.Commit();
				}
			}
			this.Show();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnClearUpBlocks_Click(object sender, EventArgs e)
		{
			// Iterating backwards keeps the indices into SelectedItems valid while items are being
			// removed.
			for (int i = this.lbSelectedBlockList.SelectedItems.Count - 1; i >= 0; i--)
			{
				this.lbSelectedBlockList.Items.Remove(this.lbSelectedBlockList.SelectedItems[i]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]private void btnClearAllBlocks_Click(object sender, EventArgs e)
		{
			// Removes the first item until the list is empty. The count check before RemoveAt lets
			// an already empty list pass straight to the break.
			for (var i = true; i; )
			{
				if (this.lbSelectedBlockList.Items.Count > 0)
				{
					this.lbSelectedBlockList.Items.RemoveAt(0);
				}
				if (this.lbSelectedBlockList.Items.Count <= 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// The form is hidden while addFrameManully runs and shown again afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void btnSetAuto_Manully_Click(object sender, EventArgs e)
		{
			this.Hide();
			SeperateClass seperateClass = new SeperateClass();
			seperateClass.addFrameManully();
			Show();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds every control and wires its handlers. lsvOutPutTextName and lsvOutputBlockList
		/// get separate but identical lists of 17 entity-type items, whose text is what the mapping
		/// buttons copy. gbSetAuto and gbSetManully start hidden, and Back and Finish start
		/// disabled, matching wizard step 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void InitializeComponent()
		{
			this.components = new Container();
			ListViewItem listViewItem = new ListViewItem("null");
			ListViewItem listViewItem2 = new ListViewItem("CIRCLE");
			ListViewItem listViewItem3 = new ListViewItem("DIMENSION");
			ListViewItem listViewItem4 = new ListViewItem("INSERT");
			ListViewItem listViewItem5 = new ListViewItem("SPLINE");
			ListViewItem listViewItem6 = new ListViewItem("BLOCK");
			ListViewItem listViewItem7 = new ListViewItem("LINE");
			ListViewItem listViewItem8 = new ListViewItem("POLYLINE");
			ListViewItem listViewItem9 = new ListViewItem("SPLINEALIGNEDTABLEDIMENSION");
			ListViewItem listViewItem10 = new ListViewItem("ELLIPSE");
			ListViewItem listViewItem11 = new ListViewItem("LEADER");
			ListViewItem listViewItem12 = new ListViewItem("RASTERIMAGE");
			ListViewItem listViewItem13 = new ListViewItem("POINT");
			ListViewItem listViewItem14 = new ListViewItem("TOLERANCE");
			ListViewItem listViewItem15 = new ListViewItem("WIPEOUT");
			ListViewItem listViewItem16 = new ListViewItem("3DSOLID");
			ListViewItem listViewItem17 = new ListViewItem("HATCH");
			ListViewItem listViewItem18 = new ListViewItem("null");
			ListViewItem listViewItem19 = new ListViewItem("CIRCLE");
			ListViewItem listViewItem20 = new ListViewItem("DIMENSION");
			ListViewItem listViewItem21 = new ListViewItem("INSERT");
			ListViewItem listViewItem22 = new ListViewItem("SPLINE");
			ListViewItem listViewItem23 = new ListViewItem("BLOCK");
			ListViewItem listViewItem24 = new ListViewItem("LINE");
			ListViewItem listViewItem25 = new ListViewItem("POLYLINE");
			ListViewItem listViewItem26 = new ListViewItem("SPLINEALIGNEDTABLEDIMENSION");
			ListViewItem listViewItem27 = new ListViewItem("ELLIPSE");
			ListViewItem listViewItem28 = new ListViewItem("LEADER");
			ListViewItem listViewItem29 = new ListViewItem("RASTERIMAGE");
			ListViewItem listViewItem30 = new ListViewItem("POINT");
			ListViewItem listViewItem31 = new ListViewItem("TOLERANCE");
			ListViewItem listViewItem32 = new ListViewItem("WIPEOUT");
			ListViewItem listViewItem33 = new ListViewItem("3DSOLID");
			ListViewItem listViewItem34 = new ListViewItem("HATCH");
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormSepDWG2));
			this.btnOuputDwg = new Button();
			this.nextButton = new Button();
			this.btnLast = new Button();
			this.rcmenuGetTextNames = new ContextMenuStrip(this.components);
			this.手动选取ToolStripMenuItem = new ToolStripMenuItem();
			this.删除名称ToolStripMenuItem = new ToolStripMenuItem();
			this.导出名称ToolStripMenuItem = new ToolStripMenuItem();
			this.读取上次名称ToolStripMenuItem = new ToolStripMenuItem();
			this.gb_BlockList = new GroupBox();
			this.lsvOutPutTextName = new ListViewEx();
			this.colheader1 = new ColumnHeader();
			this.dataGridView1 = new DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.Column2 = new DataGridViewButtonColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.Column4 = new DataGridViewTextBoxColumn();
			this.btnDelChName = new Button();
			this.btnEditMap = new Button();
			this.btnScanNames = new Button();
			this.btnFinished = new Button();
			this.TabControl1 = new TabControl();
			this.tabPage3 = new TabPage();
			this.btnSetAuto_Manully = new Button();
			this.gbSetManully = new GroupBox();
			this.btnClearUpBlocks = new Button();
			this.btnClearAllBlocks = new Button();
			this.button9 = new Button();
			this.lbSelectedBlockList = new ListView();
			this.colheaderSelectedBlocks = new ColumnHeader();
			this.checkBox6 = new CheckBox();
			this.checkBox5 = new CheckBox();
			this.checkBox3 = new CheckBox();
			this.checkBox2 = new CheckBox();
			this.tabPage1 = new TabPage();
			this.rdoOutputToNewDwg = new RadioButton();
			this.rdoByNameText = new RadioButton();
			this.rdoByAttribute = new RadioButton();
			this.gbSetAuto = new GroupBox();
			this.lsvOutputBlockList = new ListViewEx();
			this.columnHeader1 = new ColumnHeader();
			this.lblCurBlockName = new Label();
			this.dataGridView2 = new DataGridView();
			this.Column5 = new DataGridViewTextBoxColumn();
			this.Column6 = new DataGridViewTextBoxColumn();
			this.btnModifyPatternAttri = new Button();
			this.btnModifyC3DPatternMap = new Button();
			this.btnGetCur_C3DPatternBlock = new Button();
			this.tabPage2 = new TabPage();
			this.gbSetOut = new GroupBox();
			this.checkBox1 = new CheckBox();
			this.groupBox2 = new GroupBox();
			this.rdoNewDwg = new RadioButton();
			this.rdoOutDirect = new RadioButton();
			this.btnSetMbDwg = new Button();
			this.txtMbDwg = new TextBox();
			this.label4 = new Label();
			this.btnSetOutDir = new Button();
			this.txtOutputDir = new TextBox();
			this.label3 = new Label();
			this.Folder_PutOut = new FolderBrowserDialog();
			this.DWGName_OutNew = new SaveFileDialog();
			this.btnHelp = new Button();
			this.toolTip1 = new ToolTip(this.components);
			this.colheader2 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.rcmenuGetTextNames.SuspendLayout();
			this.gb_BlockList.SuspendLayout();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.TabControl1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.gbSetManully.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.gbSetAuto.SuspendLayout();
			((ISupportInitialize)this.dataGridView2).BeginInit();
			this.tabPage2.SuspendLayout();
			this.gbSetOut.SuspendLayout();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.btnOuputDwg.Location = new Point(436, 395);
			this.btnOuputDwg.Name = "btnOuputDwg";
			this.btnOuputDwg.Size = new Size(68, 28);
			this.btnOuputDwg.TabIndex = 7;
			this.btnOuputDwg.Text = "输出DWG";
			this.btnOuputDwg.UseVisualStyleBackColor = true;
			this.btnOuputDwg.Click += new EventHandler(btnOuputDwg_Click);
			this.nextButton.Location = new Point(286, 395);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new Size(68, 28);
			this.nextButton.TabIndex = 6;
			this.nextButton.Text = "下一步";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new EventHandler(nextButton_Click);
			this.btnLast.Enabled = false;
			this.btnLast.Location = new Point(211, 395);
			this.btnLast.Name = "btnLast";
			this.btnLast.Size = new Size(68, 28);
			this.btnLast.TabIndex = 5;
			this.btnLast.Text = "上一步";
			this.btnLast.UseVisualStyleBackColor = true;
			this.btnLast.Click += new EventHandler(btnLast_Click);
			this.rcmenuGetTextNames.Items.AddRange(new ToolStripItem[]
			{
				this.手动选取ToolStripMenuItem,
				this.删除名称ToolStripMenuItem,
				this.导出名称ToolStripMenuItem,
				this.读取上次名称ToolStripMenuItem
			});
			this.rcmenuGetTextNames.Name = "contextMenuStrip1";
			this.rcmenuGetTextNames.Size = new Size(125, 92);
			this.手动选取ToolStripMenuItem.Name = "手动选取ToolStripMenuItem";
			this.手动选取ToolStripMenuItem.Size = new Size(124, 22);
			this.手动选取ToolStripMenuItem.Text = "手动选取图块名称";
			this.删除名称ToolStripMenuItem.Name = "删除名称ToolStripMenuItem";
			this.删除名称ToolStripMenuItem.Size = new Size(124, 22);
			this.删除名称ToolStripMenuItem.Text = "清除名称";
			this.导出名称ToolStripMenuItem.Name = "导出名称ToolStripMenuItem";
			this.导出名称ToolStripMenuItem.Size = new Size(124, 22);
			this.导出名称ToolStripMenuItem.Text = "导出名称";
			this.读取上次名称ToolStripMenuItem.Name = "读取上次名称ToolStripMenuItem";
			this.读取上次名称ToolStripMenuItem.Size = new Size(124, 22);
			this.读取上次名称ToolStripMenuItem.Text = "读取上次提取名称";
			this.gb_BlockList.Controls.Add(this.lsvOutPutTextName);
			this.gb_BlockList.Controls.Add(this.dataGridView1);
			this.gb_BlockList.Controls.Add(this.btnDelChName);
			this.gb_BlockList.Controls.Add(this.btnEditMap);
			this.gb_BlockList.Controls.Add(this.btnScanNames);
			this.gb_BlockList.Location = new Point(10, 43);
			this.gb_BlockList.Name = "gb_BlockList";
			this.gb_BlockList.Size = new Size(532, 271);
			this.gb_BlockList.TabIndex = 8;
			this.gb_BlockList.TabStop = false;
			this.gb_BlockList.Enter += new EventHandler(gb_BlockList_Enter);
			this.lsvOutPutTextName.Columns.AddRange(new ColumnHeader[]
			{
				this.colheader1
			});
			this.lsvOutPutTextName.Items.AddRange(new ListViewItem[]
			{
				listViewItem,
				listViewItem2,
				listViewItem3,
				listViewItem4,
				listViewItem5,
				listViewItem6,
				listViewItem7,
				listViewItem8,
				listViewItem9,
				listViewItem10,
				listViewItem11,
				listViewItem12,
				listViewItem13,
				listViewItem14,
				listViewItem15,
				listViewItem16,
				listViewItem17
			});
			this.lsvOutPutTextName.Location = new Point(406, 20);
			this.lsvOutPutTextName.MultiSelect = false;
			this.lsvOutPutTextName.Name = "lvOutPutTextName";
			this.lsvOutPutTextName.Size = new Size(120, 244);
			this.lsvOutPutTextName.TabIndex = 6;
			this.lsvOutPutTextName.UseCompatibleStateImageBehavior = false;
			this.lsvOutPutTextName.View = View.Details;
			this.colheader1.Text = "名称列表";
			this.colheader1.Width = 122;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Column1,
				this.Column2,
				this.Column3,
				this.Column4
			});
			this.dataGridView1.Location = new Point(14, 63);
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowTemplate.Height = 23;
			this.dataGridView1.Size = new Size(312, 185);
			this.dataGridView1.TabIndex = 5;
			this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(dataGridView1_CellContentClick);
			this.dataGridView1.CellContentDoubleClick += new DataGridViewCellEventHandler(dataGridView1_CellContentDoubleClick);
			this.Column1.HeaderText = "图块名称";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Width = 60;
			this.Column2.HeaderText = "替换";
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Width = 40;
			this.Column3.HeaderText = "目标名称";
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column4.HeaderText = "组号";
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.Visible = false;
			this.btnDelChName.Location = new Point(344, 98);
			this.btnDelChName.Name = "btnDelChName";
			this.btnDelChName.Size = new Size(33, 30);
			this.btnDelChName.TabIndex = 4;
			this.btnDelChName.Text = "<<";
			this.btnDelChName.UseVisualStyleBackColor = true;
			this.btnDelChName.Click += new EventHandler(btnDelChName_Click);
			this.btnEditMap.Location = new Point(344, 164);
			this.btnEditMap.Name = "btnEditMap";
			this.btnEditMap.Size = new Size(33, 30);
			this.btnEditMap.TabIndex = 2;
			this.btnEditMap.Text = ">>";
			this.btnEditMap.UseVisualStyleBackColor = true;
			this.btnEditMap.Click += new EventHandler(btnEditMap_Click);
			this.btnScanNames.Location = new Point(17, 20);
			this.btnScanNames.Name = "btnScanNames";
			this.btnScanNames.Size = new Size(89, 26);
			this.btnScanNames.TabIndex = 0;
			this.btnScanNames.Text = "扫描(&S)";
			this.btnScanNames.UseVisualStyleBackColor = true;
			this.btnScanNames.Click += new EventHandler(btnScanNames_Click);
			this.btnFinished.Enabled = false;
			this.btnFinished.Location = new Point(361, 395);
			this.btnFinished.Name = "btnFinished";
			this.btnFinished.Size = new Size(68, 28);
			this.btnFinished.TabIndex = 10;
			this.btnFinished.Text = "完成";
			this.btnFinished.UseVisualStyleBackColor = true;
			this.btnFinished.Click += new EventHandler(btnFinished_Click);
			this.TabControl1.Controls.Add(this.tabPage3);
			this.TabControl1.Controls.Add(this.tabPage1);
			this.TabControl1.Controls.Add(this.tabPage2);
			this.TabControl1.Location = new Point(12, 6);
			this.TabControl1.Name = "TabControl1";
			this.TabControl1.SelectedIndex = 0;
			this.TabControl1.Size = new Size(566, 372);
			this.TabControl1.TabIndex = 11;
			this.tabPage3.Controls.Add(this.btnSetAuto_Manully);
			this.tabPage3.Controls.Add(this.gbSetManully);
			this.tabPage3.Controls.Add(this.checkBox6);
			this.tabPage3.Controls.Add(this.checkBox5);
			this.tabPage3.Controls.Add(this.checkBox3);
			this.tabPage3.Controls.Add(this.checkBox2);
			this.tabPage3.Location = new Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new Padding(3);
			this.tabPage3.Size = new Size(558, 346);
			this.tabPage3.TabIndex = 3;
			this.tabPage3.Text = "块名称设置";
			this.tabPage3.UseVisualStyleBackColor = true;
			this.btnSetAuto_Manully.Location = new Point(119, 9);
			this.btnSetAuto_Manully.Name = "btnSetAuto_Manully";
			this.btnSetAuto_Manully.Size = new Size(119, 27);
			this.btnSetAuto_Manully.TabIndex = 5;
			this.btnSetAuto_Manully.Text = "手动管理文件夹";
			this.btnSetAuto_Manully.UseVisualStyleBackColor = true;
			this.btnSetAuto_Manully.Click += new EventHandler(btnSetAuto_Manully_Click);
			this.gbSetManully.Controls.Add(this.btnClearUpBlocks);
			this.gbSetManully.Controls.Add(this.btnClearAllBlocks);
			this.gbSetManully.Controls.Add(this.button9);
			this.gbSetManully.Controls.Add(this.lbSelectedBlockList);
			this.gbSetManully.Location = new Point(17, 103);
			this.gbSetManully.Name = "gbSetManully";
			this.gbSetManully.Size = new Size(264, 186);
			this.gbSetManully.TabIndex = 4;
			this.gbSetManully.TabStop = false;
			this.gbSetManully.Text = "手动选取";
			this.gbSetManully.Visible = false;
			this.btnClearUpBlocks.Location = new Point(190, 66);
			this.btnClearUpBlocks.Name = "btnClearUpBlocks";
			this.btnClearUpBlocks.Size = new Size(53, 25);
			this.btnClearUpBlocks.TabIndex = 3;
			this.btnClearUpBlocks.Text = "清除";
			this.btnClearUpBlocks.UseVisualStyleBackColor = true;
			this.btnClearUpBlocks.Click += new EventHandler(btnClearUpBlocks_Click);
			this.btnClearAllBlocks.Location = new Point(190, 119);
			this.btnClearAllBlocks.Name = "btnClearAllBlocks";
			this.btnClearAllBlocks.Size = new Size(53, 25);
			this.btnClearAllBlocks.TabIndex = 2;
			this.btnClearAllBlocks.Text = "全清";
			this.btnClearAllBlocks.UseVisualStyleBackColor = true;
			this.btnClearAllBlocks.Click += new EventHandler(btnClearAllBlocks_Click);
			this.button9.Location = new Point(190, 20);
			this.button9.Name = "button9";
			this.button9.Size = new Size(53, 25);
			this.button9.TabIndex = 1;
			this.button9.Text = "添加";
			this.button9.UseVisualStyleBackColor = true;
			this.button9.Click += new EventHandler(button9_Click);
			this.lbSelectedBlockList.Columns.AddRange(new ColumnHeader[]
			{
				this.colheaderSelectedBlocks
			});
			this.lbSelectedBlockList.Location = new Point(6, 20);
			this.lbSelectedBlockList.Name = "lvTargetBlockList";
			this.lbSelectedBlockList.Size = new Size(171, 152);
			this.lbSelectedBlockList.TabIndex = 0;
			this.lbSelectedBlockList.UseCompatibleStateImageBehavior = false;
			this.lbSelectedBlockList.View = View.Details;
			this.colheaderSelectedBlocks.Text = "选定图块列表";
			this.colheaderSelectedBlocks.Width = 167;
			this.checkBox6.AutoSize = true;
			this.checkBox6.Location = new Point(17, 81);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new Size(72, 16);
			this.checkBox6.TabIndex = 3;
			this.checkBox6.Text = "选项四";
			this.checkBox6.UseVisualStyleBackColor = true;
			this.checkBox5.AutoSize = true;
			this.checkBox5.Location = new Point(17, 59);
			this.checkBox5.Name = "checkBox5";
			this.checkBox5.Size = new Size(84, 16);
			this.checkBox5.TabIndex = 2;
			this.checkBox5.Text = "选项三";
			this.checkBox5.UseVisualStyleBackColor = true;
			this.checkBox3.AutoSize = true;
			this.checkBox3.Location = new Point(17, 37);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new Size(84, 16);
			this.checkBox3.TabIndex = 1;
			this.checkBox3.Text = "手动选取";
			this.checkBox3.UseVisualStyleBackColor = true;
			this.checkBox3.CheckedChanged += new EventHandler(checkBox3_CheckedChanged);
			this.checkBox2.AutoSize = true;
			this.checkBox2.Checked = true;
			this.checkBox2.CheckState = CheckState.Checked;
			this.checkBox2.Location = new Point(17, 15);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new Size(96, 16);
			this.checkBox2.TabIndex = 0;
			this.checkBox2.Text = "选项一";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.tabPage1.Controls.Add(this.rdoOutputToNewDwg);
			this.tabPage1.Controls.Add(this.rdoByNameText);
			this.tabPage1.Controls.Add(this.rdoByAttribute);
			this.tabPage1.Controls.Add(this.gbSetAuto);
			this.tabPage1.Controls.Add(this.gb_BlockList);
			this.tabPage1.Location = new Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(3);
			this.tabPage1.Size = new Size(558, 346);
			this.tabPage1.TabIndex = 1;
			this.tabPage1.Text = "　获取图块名称　";
			this.tabPage1.UseVisualStyleBackColor = true;
			this.rdoOutputToNewDwg.AutoSize = true;
			this.rdoOutputToNewDwg.Location = new Point(212, 21);
			this.rdoOutputToNewDwg.Name = "rdoOutputToNewDwg";
			this.rdoOutputToNewDwg.Size = new Size(119, 16);
			this.rdoOutputToNewDwg.TabIndex = 16;
			this.rdoOutputToNewDwg.Text = "输出到新图";
			this.rdoOutputToNewDwg.UseVisualStyleBackColor = true;
			this.rdoByNameText.AutoSize = true;
			this.rdoByNameText.Checked = true;
			this.rdoByNameText.Location = new Point(10, 21);
			this.rdoByNameText.Name = "rdoByNameText";
			this.rdoByNameText.Size = new Size(95, 16);
			this.rdoByNameText.TabIndex = 15;
			this.rdoByNameText.TabStop = true;
			this.rdoByNameText.Text = "按名称文字";
			this.rdoByNameText.UseVisualStyleBackColor = true;
			this.rdoByNameText.CheckedChanged += new EventHandler(rdoByNameText_CheckedChanged);
			this.rdoByAttribute.AutoSize = true;
			this.rdoByAttribute.Location = new Point(111, 21);
			this.rdoByAttribute.Name = "rdoByAttribute";
			this.rdoByAttribute.Size = new Size(95, 16);
			this.rdoByAttribute.TabIndex = 14;
			this.rdoByAttribute.Text = "按图块属性";
			this.rdoByAttribute.UseVisualStyleBackColor = true;
			this.rdoByAttribute.CheckedChanged += new EventHandler(rdoByAttribute_CheckedChanged);
			this.gbSetAuto.Controls.Add(this.lsvOutputBlockList);
			this.gbSetAuto.Controls.Add(this.lblCurBlockName);
			this.gbSetAuto.Controls.Add(this.dataGridView2);
			this.gbSetAuto.Controls.Add(this.btnModifyPatternAttri);
			this.gbSetAuto.Controls.Add(this.btnModifyC3DPatternMap);
			this.gbSetAuto.Controls.Add(this.btnGetCur_C3DPatternBlock);
			this.gbSetAuto.Location = new Point(10, 43);
			this.gbSetAuto.Name = "gbSetAuto";
			this.gbSetAuto.Size = new Size(532, 271);
			this.gbSetAuto.TabIndex = 9;
			this.gbSetAuto.TabStop = false;
			this.gbSetAuto.Visible = false;
			this.lsvOutputBlockList.Columns.AddRange(new ColumnHeader[]
			{
				this.columnHeader1
			});
			this.lsvOutputBlockList.Items.AddRange(new ListViewItem[]
			{
				listViewItem18,
				listViewItem19,
				listViewItem20,
				listViewItem21,
				listViewItem22,
				listViewItem23,
				listViewItem24,
				listViewItem25,
				listViewItem26,
				listViewItem27,
				listViewItem28,
				listViewItem29,
				listViewItem30,
				listViewItem31,
				listViewItem32,
				listViewItem33,
				listViewItem34
			});
			this.lsvOutputBlockList.Location = new Point(406, 20);
			this.lsvOutputBlockList.MultiSelect = false;
			this.lsvOutputBlockList.Name = "lvLineTypeList";
			this.lsvOutputBlockList.Size = new Size(120, 244);
			this.lsvOutputBlockList.TabIndex = 7;
			this.lsvOutputBlockList.UseCompatibleStateImageBehavior = false;
			this.lsvOutputBlockList.View = View.Details;
			this.columnHeader1.Text = "名称列表";
			this.columnHeader1.Width = 122;
			this.lblCurBlockName.AutoSize = true;
			this.lblCurBlockName.Location = new Point(140, 27);
			this.lblCurBlockName.Name = "label29";
			this.lblCurBlockName.Size = new Size(53, 12);
			this.lblCurBlockName.TabIndex = 6;
			this.lblCurBlockName.Text = "名称列表";
			this.dataGridView2.AllowUserToAddRows = false;
			this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView2.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Column5,
				this.Column6
			});
			this.dataGridView2.Location = new Point(14, 63);
			this.dataGridView2.MultiSelect = false;
			this.dataGridView2.Name = "dataGridView2";
			this.dataGridView2.ReadOnly = true;
			this.dataGridView2.RowTemplate.Height = 23;
			this.dataGridView2.Size = new Size(312, 185);
			this.dataGridView2.TabIndex = 5;
			this.dataGridView2.CellContentClick += new DataGridViewCellEventHandler(dataGridView2_CellContentClick);
			this.Column5.HeaderText = "图块名称";
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			this.Column5.Width = 180;
			this.Column6.HeaderText = "目标名称";
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			this.btnModifyPatternAttri.Location = new Point(344, 98);
			this.btnModifyPatternAttri.Name = "btnModifyPatternAttri";
			this.btnModifyPatternAttri.Size = new Size(33, 30);
			this.btnModifyPatternAttri.TabIndex = 4;
			this.btnModifyPatternAttri.Text = "<<";
			this.btnModifyPatternAttri.UseVisualStyleBackColor = true;
			this.btnModifyPatternAttri.Click += new EventHandler(btnModifyPatternAttri_Click);
			this.btnModifyC3DPatternMap.Location = new Point(344, 163);
			this.btnModifyC3DPatternMap.Name = "btnModifyC3DPatternMap";
			this.btnModifyC3DPatternMap.Size = new Size(33, 30);
			this.btnModifyC3DPatternMap.TabIndex = 2;
			this.btnModifyC3DPatternMap.Text = ">>";
			this.btnModifyC3DPatternMap.UseVisualStyleBackColor = true;
			this.btnModifyC3DPatternMap.Click += new EventHandler(btnModifyC3DPatternMap_Click);
			this.btnGetCur_C3DPatternBlock.Location = new Point(17, 20);
			this.btnGetCur_C3DPatternBlock.Name = "btnGetCur_C3DPatternBlock";
			this.btnGetCur_C3DPatternBlock.Size = new Size(102, 26);
			this.btnGetCur_C3DPatternBlock.TabIndex = 0;
			this.btnGetCur_C3DPatternBlock.Text = "拾取块 &B";
			this.btnGetCur_C3DPatternBlock.UseVisualStyleBackColor = true;
			this.btnGetCur_C3DPatternBlock.Click += new EventHandler(btnGetCur_C3DPatternBlock_Click);
			this.tabPage2.Controls.Add(this.gbSetOut);
			this.tabPage2.Location = new Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new Size(558, 346);
			this.tabPage2.TabIndex = 2;
			this.tabPage2.Text = "　输出设置　";
			this.tabPage2.UseVisualStyleBackColor = true;
			this.gbSetOut.Controls.Add(this.checkBox1);
			this.gbSetOut.Controls.Add(this.groupBox2);
			this.gbSetOut.Controls.Add(this.btnSetMbDwg);
			this.gbSetOut.Controls.Add(this.txtMbDwg);
			this.gbSetOut.Controls.Add(this.label4);
			this.gbSetOut.Controls.Add(this.btnSetOutDir);
			this.gbSetOut.Controls.Add(this.txtOutputDir);
			this.gbSetOut.Controls.Add(this.label3);
			this.gbSetOut.Location = new Point(12, 16);
			this.gbSetOut.Name = "gbSetOut";
			this.gbSetOut.Size = new Size(531, 280);
			this.gbSetOut.TabIndex = 2;
			this.gbSetOut.TabStop = false;
			this.gbSetOut.Text = "输出";
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new Point(27, 31);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new Size(222, 16);
			this.checkBox1.TabIndex = 7;
			this.checkBox1.Text = "提取每个页面图框内的名称划圈";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.groupBox2.Controls.Add(this.rdoNewDwg);
			this.groupBox2.Controls.Add(this.rdoOutDirect);
			this.groupBox2.Location = new Point(24, 109);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(478, 69);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "输出方式";
			this.rdoNewDwg.AutoSize = true;
			this.rdoNewDwg.Location = new Point(24, 47);
			this.rdoNewDwg.Name = "rdoNewDwg";
			this.rdoNewDwg.Size = new Size(299, 16);
			this.rdoNewDwg.TabIndex = 1;
			this.rdoNewDwg.Text = "直接使用新图文字替换图元属性\t前缀图元名称\t属性名称+_new";
			this.rdoNewDwg.UseVisualStyleBackColor = true;
			this.rdoOutDirect.AutoSize = true;
			this.rdoOutDirect.Checked = true;
			this.rdoOutDirect.Location = new Point(24, 20);
			this.rdoOutDirect.Name = "rdoOutDirect";
			this.rdoOutDirect.Size = new Size(161, 16);
			this.rdoOutDirect.TabIndex = 0;
			this.rdoOutDirect.TabStop = true;
			this.rdoOutDirect.Text = "直接图面替换";
			this.rdoOutDirect.UseVisualStyleBackColor = true;
			this.btnSetMbDwg.Location = new Point(473, 227);
			this.btnSetMbDwg.Name = "btnSetMbDwg";
			this.btnSetMbDwg.Size = new Size(43, 23);
			this.btnSetMbDwg.TabIndex = 5;
			this.btnSetMbDwg.Text = "浏览";
			this.btnSetMbDwg.UseVisualStyleBackColor = true;
			this.btnSetMbDwg.Click += new EventHandler(btnSetMbDwg_Click);
			this.txtMbDwg.Location = new Point(24, 229);
			this.txtMbDwg.Name = "txtMbDwg";
			this.txtMbDwg.ReadOnly = true;
			this.txtMbDwg.Size = new Size(440, 21);
			this.txtMbDwg.TabIndex = 4;
			this.label4.AutoSize = true;
			this.label4.Location = new Point(22, 214);
			this.label4.Name = "label4";
			this.label4.Size = new Size(167, 12);
			this.label4.TabIndex = 3;
			this.label4.Text = "输出的DWG文件的放置路径";
			this.btnSetOutDir.Location = new Point(473, 73);
			this.btnSetOutDir.Name = "btnSetOutDir";
			this.btnSetOutDir.Size = new Size(43, 23);
			this.btnSetOutDir.TabIndex = 2;
			this.btnSetOutDir.Text = "浏览";
			this.btnSetOutDir.UseVisualStyleBackColor = true;
			this.btnSetOutDir.Click += new EventHandler(btnSetOutDir_Click);
			this.txtOutputDir.Location = new Point(24, 75);
			this.txtOutputDir.Name = "txtOutputDir";
			this.txtOutputDir.ReadOnly = true;
			this.txtOutputDir.Size = new Size(440, 21);
			this.txtOutputDir.TabIndex = 1;
			this.label3.AutoSize = true;
			this.label3.Location = new Point(22, 60);
			this.label3.Name = "label3";
			this.label3.Size = new Size(53, 12);
			this.label3.TabIndex = 0;
			this.label3.Text = "输出路径";
			this.btnHelp.Location = new Point(510, 395);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new Size(68, 28);
			this.btnHelp.TabIndex = 12;
			this.btnHelp.Text = "帮助";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new EventHandler(btnHelp_Click);
			this.colheader2.Text = "名称列表";
			this.colheader2.Width = 122;
			this.columnHeader2.Text = "名称列表";
			this.columnHeader2.Width = 122;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(588, 435);
			base.Controls.Add(this.btnHelp);
			base.Controls.Add(this.TabControl1);
			base.Controls.Add(this.btnFinished);
			base.Controls.Add(this.btnOuputDwg);
			base.Controls.Add(this.nextButton);
			base.Controls.Add(this.btnLast);
			HelpButton = true;
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormSepDWG2";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "炼图";
			this.HelpButtonClicked += new CancelEventHandler(FormSepDWG2_HelpButtonClicked);
			base.FormClosing += new FormClosingEventHandler(FormSepDWG2_FormClosing);
			base.Load += new EventHandler(FormSepDWG2_Load);
			this.rcmenuGetTextNames.ResumeLayout(false);
			this.gb_BlockList.ResumeLayout(false);
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.TabControl1.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.gbSetManully.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.gbSetAuto.ResumeLayout(false);
			this.gbSetAuto.PerformLayout();
			((ISupportInitialize)this.dataGridView2).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.gbSetOut.ResumeLayout(false);
			this.gbSetOut.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Holds one record for each dataGridView1 row, found by textContent rather than by index.
		/// Each record carries the row's target name and placeholder fractions for LoadXML to save.
		/// </summary>
		private List<recText> textNameList;

		/// <summary>
		/// Lower-left corner of the frame, normalised and with Z set to 0.
		/// </summary>
		private Point3d usePt1;

		/// <summary>
		/// Upper-right corner of the frame. It equals usePt1 until a frame has been picked.
		/// </summary>
		private Point3d usePt2;

		private bool fromloadSuc;

		/// <summary>
		/// One document is used for both XMLToForm and LoadXML, and each call reloads it from disk
		/// before use.
		/// </summary>
		private XmlDocument XMLManage;

		/// <summary>
		/// Name of the picked block. An empty value keeps LoadXML from saving an attribute mapping.
		/// </summary>
		private string blockName;

		private ObjectId objectID;

		private ObjectId outTextID;

		private ObjectId layoutID;

		private ObjectId xrefID;

		private ObjectId blockID;

		private DateTime startTime;

		/// <summary>
		/// Current wizard step, from 1 to 3. nextButton_Click and btnLast_Click use it to choose
		/// the page swap.
		/// </summary>
		private int curIndex;

		/// <summary>
		/// Maps each attribute tag of the picked block to its chosen target name, with an empty
		/// string meaning unmapped.
		/// </summary>
		private SortedList<string, string> AttrNameDic;

		private IContainer components;

		private Button btnOuputDwg;

		private Button nextButton;

		private Button btnLast;

		private ContextMenuStrip rcmenuGetTextNames;

		private ToolStripMenuItem 手动选取ToolStripMenuItem;

		private ToolStripMenuItem 删除名称ToolStripMenuItem;

		private ToolStripMenuItem 导出名称ToolStripMenuItem;

		private ToolStripMenuItem 读取上次名称ToolStripMenuItem;

		private GroupBox gb_BlockList;

		private DataGridView dataGridView1;

		private Button btnDelChName;

		private ColumnHeader colheader2;

		private Button btnEditMap;

		private Button btnScanNames;

		private DataGridViewTextBoxColumn Column1;

		private DataGridViewButtonColumn Column2;

		private DataGridViewTextBoxColumn Column3;

		private DataGridViewTextBoxColumn Column4;

		private Button btnFinished;

		private TabControl TabControl1;

		private TabPage tabPage1;

		private TabPage tabPage2;

		private GroupBox gbSetOut;

		private Button btnSetMbDwg;

		private TextBox txtMbDwg;

		private Label label4;

		private Button btnSetOutDir;

		private TextBox txtOutputDir;

		private Label label3;

		private FolderBrowserDialog Folder_PutOut;

		private SaveFileDialog DWGName_OutNew;

		private Button btnHelp;

		private RadioButton rdoByNameText;

		private RadioButton rdoByAttribute;

		private GroupBox gbSetAuto;

		private DataGridView dataGridView2;

		private Button btnModifyPatternAttri;

		private ColumnHeader columnHeader2;

		private Button btnModifyC3DPatternMap;

		private Button btnGetCur_C3DPatternBlock;

		private GroupBox groupBox2;

		private RadioButton rdoNewDwg;

		private RadioButton rdoOutDirect;

		private Label lblCurBlockName;

		private DataGridViewTextBoxColumn Column5;

		private DataGridViewTextBoxColumn Column6;

		private ToolTip toolTip1;

		private TabPage tabPage3;

		private CheckBox checkBox6;

		private CheckBox checkBox5;

		private CheckBox checkBox3;

		private CheckBox checkBox2;

		private GroupBox gbSetManully;

		private Button btnClearUpBlocks;

		private Button btnClearAllBlocks;

		private Button button9;

		private ListView lbSelectedBlockList;

		private ColumnHeader colheaderSelectedBlocks;

		private Button btnSetAuto_Manully;

		private ListViewEx lsvOutputBlockList;

		private ColumnHeader columnHeader1;

		private ListViewEx lsvOutPutTextName;

		private ColumnHeader colheader1;

		private RadioButton rdoOutputToNewDwg;

		private CheckBox checkBox1;
	}
}
