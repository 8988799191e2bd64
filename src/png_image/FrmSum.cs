/*
 * Merges XML files into one document and saves it. The user picks a folder with the "..." button,
 * which fills the path box. The total button asks for a save location. sumAction then gathers
 * every *.xml file under that folder, including subfolders, and uses the first one as the base
 * document. It appends the Member elements of each remaining file under the base's Members root.
 * Closing by menu or window asks for confirmation first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;


namespace kadai
{
	public class FrmSum : System.Windows.Forms.Form
	{

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem ファイルFToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clsMenuItem;
		private System.Windows.Forms.Button BtnSum;
		private System.Windows.Forms.TextBox TxtFilePath;
		private System.Windows.Forms.Button BtnSearch;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Windows フォーム デザイナで必要です。
		private System.ComponentModel.IContainer components = null;

		//メモ: 以下のプロシージャは Windows フォーム デザイナで必要です。
		//Windows フォーム デザイナを使用して変更してください。  
		//コード エディタは使わないでください。
		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.ファイルFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.clsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BtnSum = new System.Windows.Forms.Button();
			this.TxtFilePath = new System.Windows.Forms.TextBox();
			this.BtnSearch = new System.Windows.Forms.Button();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			//
			//menuStrip1
			//
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.ファイルFToolStripMenuItem
			});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(392, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			//
			//ファイルFToolStripMenuItem
			//
			this.ファイルFToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.clsMenuItem
			});
			this.ファイルFToolStripMenuItem.Name = "ファイルFToolStripMenuItem";
			this.ファイルFToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
			this.ファイルFToolStripMenuItem.Text = "ファイル(&F)";
			//
			//clsMenuItem
			//
			this.clsMenuItem.Name = "clsMenuItem";
			this.clsMenuItem.Size = new System.Drawing.Size(152, 22);
			this.clsMenuItem.Text = "閉じる(&C)";
			this.clsMenuItem.Click += new System.EventHandler(clsMenuItem_Click);
			//
			//BtnSum
			//
			this.BtnSum.Location = new System.Drawing.Point(311, 34);
			this.BtnSum.Name = "BtnSum";
			this.BtnSum.Size = new System.Drawing.Size(66, 23);
			this.BtnSum.TabIndex = 1;
			this.BtnSum.Text = "集計";
			this.BtnSum.UseVisualStyleBackColor = true;
			this.BtnSum.Click += new System.EventHandler(this.BtnSum_Click);
			//
			//TxtFilePath
			//
			this.TxtFilePath.Location = new System.Drawing.Point(13, 36);
			this.TxtFilePath.Name = "TxtFilePath";
			this.TxtFilePath.Size = new System.Drawing.Size(260, 19);
			this.TxtFilePath.TabIndex = 2;
			//
			//BtnSearch
			//
			this.BtnSearch.Location = new System.Drawing.Point(279, 34);
			this.BtnSearch.Name = "BtnSearch";
			this.BtnSearch.Size = new System.Drawing.Size(26, 23);
			this.BtnSearch.TabIndex = 3;
			this.BtnSearch.Text = "...";
			this.BtnSearch.UseVisualStyleBackColor = true;
			this.BtnSearch.Click += new System.EventHandler(this.BtnSearch_Click);
			//
			//MainFrm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 81);
			this.Controls.Add(this.BtnSearch);
			this.Controls.Add(this.TxtFilePath);
			this.Controls.Add(this.BtnSum);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = menuStrip1;
			this.Name = "MainFrm";
			this.Text = "データ集計";
			this.Load += new System.EventHandler(MainFrm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(MainFrm_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		public FrmSum()
		{
			this.InitializeComponent();

		}
		
		private void clsMenuItem_Click(object sender, System.EventArgs e)
		{
			CloseAction();
		}

		private void CloseAction()
		{
			this.Close();
		}


		private void MainFrm_Load(object sender, EventArgs e)
		{
		}

		private void MainFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The default button is Button2, so pressing Enter answers No, and the form stays
			// open.
			if (MessageBox.Show("終了してもよろしいですか？", "確認メッセージ", MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.No) {
				e.Cancel = true;
			}
		}

		private void BtnSum_Click(object sender, EventArgs e)
		{
			saveAction();
		}

		private void saveAction()
		{
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();
			//ダイアログのタイトル
			saveFileDialog1.Title = "保存先のファイルを指定してください。";
			//ファイル名
			saveFileDialog1.FileName = "";
			//フィルタ
			saveFileDialog1.Filter = "XMLファイル|*.xml";
			//ダイアログ ボックスを閉じる前に現在のディレクトリを復元するようにする
			saveFileDialog1.RestoreDirectory = true;
			//ヘルプボタンボックスを表示する
			saveFileDialog1.ShowHelp = true;

			// If the dialog is cancelled, nothing is gathered or written.
			if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
				XmlDocument document_sum = new XmlDocument();
				// Save runs only after sumAction completes, so a failure while merging never
				// leaves a partial output file.
				try {
					sumAction(document_sum);
					document_sum.Save(saveFileDialog1.FileName);
				} catch (Exception ex) {
					//集計できないとき（フォルダが無い、XMLファイルが無いなど）は保存しない
					MessageBox.Show("集計できませんでした。" + Environment.NewLine + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			saveFileDialog1.Dispose();
		}

		private void sumAction(XmlDocument document_sum)
		{
			string path = TxtFilePath.Text;
			ArrayList files = new ArrayList();
			// The list holds a folder's own files before those of its subfolders, visited depth
			// first.
			GetAllFiles(path, "*.xml", ref files);
			document_sum.XmlResolver = null;
			// When no XML file exists, files[0] throws, and saveAction reports the error. The
			// first file is kept whole, including content outside Member.
			document_sum.Load(files[0].ToString());
			for (int i = 1; i < files.Count; i++) {
				XmlDocument document_temp = new XmlDocument();
				document_temp.XmlResolver = null;
				document_temp.Load(files[i].ToString());
				// Only Member elements directly under a root Members are taken from later files.
				// If the base's root is not Members, SelectSingleNode returns null, and the append
				// throws.
				XmlNodeList nodes = document_temp.SelectNodes("Members/Member");
				for (int j = 0; j < nodes.Count; j++) {
					// A node from another document must be imported before it can be appended;
					// true copies its whole subtree.
					XmlNode importedNode = document_sum.ImportNode(nodes.Item(j), true);
					document_sum.SelectSingleNode("Members").AppendChild(importedNode);
				}
			}
		}

		private void GetAllFiles(string sFolder, string sSearchPattern, ref ArrayList files)
		{
			// GetFiles does not search subfolders, so the loop below recurses into each one.
			string[] filelist = System.IO.Directory.GetFiles(sFolder, sSearchPattern);
			files.AddRange(filelist);

			string[] dirlist = System.IO.Directory.GetDirectories(sFolder);
			foreach (string d in dirlist) {
				GetAllFiles(d, sSearchPattern, ref files);
			}
		}

		private void BtnSearch_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
			//上部に表示する説明テキストを指定する
			folderBrowserDialog1.Description = "フォルダを選択してください。";
			//ルートフォルダを指定する
			//デフォルトでDesktop
			folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;

			//ダイアログを表示する
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
				this.TxtFilePath.Text = folderBrowserDialog1.SelectedPath;
			}

			folderBrowserDialog1.Dispose();
		}
	}
}
