/*
 * Drives FrmSum through its buttons and menu while a timer answers the modal dialogs they open.
 * Each test queues answers before clicking. The click then blocks inside the dialog's own message
 * loop, where the timer's Tick still fires, records the dialog's title in asked and applies the
 * next answer. Answers find buttons and the file-name box by searching the dialog's whole control
 * tree. Each test gets a fresh form and a random temporary folder, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace kadai.Tests
{
	public class FrmSumTests : IDisposable
	{
		private readonly FrmSum form = new FrmSum();
		private readonly Timer timer = new Timer();
		private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
		private readonly List<string> asked = new List<string>();
		private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FrmSumTests()
		{
			//開いたダイアログに順に答える
			timer.Interval = 100;
			timer.Tick += delegate {
				// The first visible form other than the main window is taken to be the open
				// dialog.
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
				// With no answer queued the dialog stays open, so the blocked PerformClick does
				// not return.
				if (dialog != null && answers.Count > 0) {
					asked.Add(dialog.Text);
					answers.Dequeue()(dialog);
				}
			};
			timer.Start();
			form.Show();
		}

		public void Dispose()
		{
			timer.Dispose();
			form.Dispose();
			if (Directory.Exists(folder)) {
				Directory.Delete(folder, true);
			}
		}

		private static IEnumerable<T> Find<T>(Control parent)
		{
			// Searches nested controls recursively before the direct children, so controls inside
			// panels are found too.
			return parent.Controls.Cast<Control>().SelectMany(c => Find<T>(c)).Concat(parent.Controls.OfType<T>());
		}

		private static Action<Form> Click(string button)
		{
			return dialog => Find<Button>(dialog).First(b => b.Text == button).PerformClick();
		}

		private static Action<Form> SaveAs(string file)
		{
			return dialog => {
				// The first editable drop-down combo box is taken to be the file-name field.
				Find<ComboBox>(dialog).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
				Click("Save")(dialog);
			};
		}

		[Fact]
		public void FolderButtonPutsChosenFolderIntoPathBoxOnOkOnly()
		{
			Control path = form.Controls["TxtFilePath"];
			path.Text = "before";
			answers.Enqueue(Click("Cancel"));
			((Button)form.Controls["BtnSearch"]).PerformClick();
			Assert.Equal("before", path.Text);

			answers.Enqueue(dialog => {
				TreeView tree = Find<TreeView>(dialog).Single();
				// Picks the Personal node under the tree's first root.
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Personal");
				Click("OK")(dialog);
			});
			((Button)form.Controls["BtnSearch"]).PerformClick();
			Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path.Text);
		}

		[Fact]
		public void SumButtonMergesMembersOfEveryXmlFileUnderFolder()
		{
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			string saved = Path.Combine(folder, "sum.xml");
			// Both an empty path and a folder with no XML files yet must show the save dialog,
			// then an error box, and write nothing.
			foreach (string empty in new[] { "", folder }) {
				form.Controls["TxtFilePath"].Text = empty;
				answers.Enqueue(SaveAs(saved));
				answers.Enqueue(Click("OK"));
				((Button)form.Controls["BtnSum"]).PerformClick();
				Assert.False(File.Exists(saved));
			}
			Assert.Equal(new[] { "保存先のファイルを指定してください。", "エラー", "保存先のファイルを指定してください。", "エラー" }, asked);

			File.WriteAllText(Path.Combine(folder, "a.xml"), "<Members><Member>A</Member></Members>");
			File.WriteAllText(Path.Combine(folder, "sub", "b.xml"), "<Members><Member>B</Member><Member>C</Member></Members>");
			// The .txt file holds valid Members XML but must be left out of the sum.
			File.WriteAllText(Path.Combine(folder, "c.txt"), "<Members><Member>X</Member></Members>");
			form.Controls["TxtFilePath"].Text = folder;

			answers.Enqueue(Click("Cancel"));
			((Button)form.Controls["BtnSum"]).PerformClick();
			Assert.False(File.Exists(saved));

			answers.Enqueue(SaveAs(saved));
			((Button)form.Controls["BtnSum"]).PerformClick();
			XmlDocument sum = new XmlDocument();
			sum.Load(saved);
			// Expected order is a.xml's member first, then sub/b.xml's members in document order.
			Assert.Equal(new[] { "A", "B", "C" }, sum.SelectNodes("Members/Member").Cast<XmlNode>().Select(n => n.InnerText));
		}

		[Fact]
		public void CloseMenuAsksAndClosesOnlyOnYes()
		{
			ToolStripItem close = ((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[0];
			answers.Enqueue(Click("No"));
			close.PerformClick();
			Assert.True(form.Visible);

			answers.Enqueue(Click("Yes"));
			close.PerformClick();
			Assert.False(form.Visible);
			Assert.Equal(new[] { "確認メッセージ", "確認メッセージ" }, asked);
		}
	}
}
