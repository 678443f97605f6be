/*
 * Checks XMLOperations, which writes and reads lists of PlasmaProcessDescr as XML, and drives the
 * PlasmaProcessEditor form through its named controls. The XML tests round-trip one plasma and one
 * oxy-fuel process through unique temp files, and check the defaults for absent attributes. The
 * editor test edits, copies and deletes processes, then reads back what closing the form saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZennoRix.PlasmaProc;

namespace ZennoRix.Tests
{
	public class PlasmaProcTests
	{
		private static string TempFile()
		{
			// A fresh GUID per call keeps the files of separate tests apart.
			return Path.Combine(Path.GetTempPath(), "zennorix-tech-" + Guid.NewGuid().ToString("N") + ".xml");
		}

		private static List<PlasmaProcessDescr> TwoProcesses()
		{
			return new List<PlasmaProcessDescr>
			{
				new PlasmaProcessDescr("Steel 10mm", ProcessType.Plasma, 3, 4, 10, 0.6, 1.5, 2200, 1000, 50, 0.2, 128, 15, 400, 80, 90, 180, 0, 0, false, 12, 50),
				new PlasmaProcessDescr("Oxy 20mm", ProcessType.OxyFuel, 7, 8, 0, 25, 6, 450, 500, 60, 0, 0, 0, 0, 0, 0, 0, 30, 9, true, 20, 1)
			};
		}

		[Fact]
		public void XMLOperations_writes_and_reads_back_both_process_kinds()
		{
			string file = TempFile();
			XMLOperations.Instance.WriteXml(file, TwoProcesses());
			List<PlasmaProcessDescr> read = XMLOperations.Instance.ReadXml(file);
			File.Delete(file);

			Assert.Equal(new[] { "Steel 10mm", "Oxy 20mm" }, read.Select(p => p.Name));
			Assert.Equal(new[] { ProcessType.Plasma, ProcessType.OxyFuel }, read.Select(p => p.ProcessType).ToArray());
			Assert.Equal(2200, read[0].FeedRate);
			Assert.Equal(128, read[0].CuttingVoltage);
			Assert.Equal(400, read[0].THCSpeed);
			Assert.Equal(50, read[0].VoltageDivider);
			Assert.Equal(30, read[1].PreheatTime);
			Assert.Equal(9, read[1].PreheatHeight);
			Assert.True(read[1].HasExternalAxisZ);
			Assert.NotEqual(read[0].ID, read[1].ID);
			// Writing below a path that is a file fails, and ThrowsAny accepts any IOException
			// subtype, such as DirectoryNotFoundException.
			Assert.ThrowsAny<IOException>(() => XMLOperations.Instance.WriteXml(Path.Combine(file, "technology.xml"), TwoProcesses()));
		}

		[Fact]
		public void XMLOperations_gives_the_default_of_a_missing_attribute()
		{
			string file = TempFile();
			File.WriteAllText(file, "<TechnologyXml><PlasmaTechnologies><Technology FeedRate=\"100\" /></PlasmaTechnologies></TechnologyXml>");
			PlasmaProcessDescr read = XMLOperations.Instance.ReadXml(file).Single();
			File.Delete(file);

			Assert.Equal(Program.BadString, read.Name);
			Assert.Equal(ProcessType.Plasma, read.ProcessType);
			Assert.Equal(100, read.FeedRate);
			Assert.Equal(1.0, read.VoltageDivider);
			// Only FeedRate is present, so every other value falls back to its default.
			Assert.Equal(double.MinValue, read.RegLowerLimit);
			// The file was deleted above, so reading it gives null instead of throwing.
			Assert.Null(XMLOperations.Instance.ReadXml(file));
		}

		private static T Find<T>(Form a_form, string a_name) where T : Control
		{
			return (T)a_form.Controls.Find(a_name, true).Single();
		}

		private static void Click(ListBox a_list, string a_item)
		{
			a_list.SelectedItem = a_list.Items.Cast<PlasmaProcessDescr>().Single(p => p.Name == a_item);
			// ListBox has no public click method, so the protected Control.OnClick is invoked by
			// reflection to raise Click once the item is selected.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_list, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void The_editor_applies_an_edit_adds_and_deletes_a_process_saves_on_close_and_keeps_the_selected_one()
		{
			string file = TempFile();
			XMLOperations.Instance.WriteXml(file, TwoProcesses());
			PlasmaProcessEditor editor = new PlasmaProcessEditor(file, null, typeof(PlasmaProcessEditor).Assembly);
			editor.Show();
			// DoEvents lets the shown form handle its pending messages before its list is
			// inspected.
			Application.DoEvents();
			ListBox list = Find<ListBox>(editor, "processList");
			Assert.Equal(2, list.Items.Count);

			Click(list, "Steel 10mm");
			Assert.Equal("Steel 10mm", Find<TextBox>(editor, "commentTextBox").Text);
			Assert.Equal(2200, Find<NumericUpDown>(editor, "densityMax").Value);
			Find<TextBox>(editor, "commentTextBox").Text = "Steel 12mm";
			Find<NumericUpDown>(editor, "densityMax").Value = 1800;
			Find<NumericUpDown>(editor, "cuttingHeightInput").Value = 2.5m;
			// The name and values are edited in the form, and pressing removeButton applies them
			// to the selected process, which the copy below then inherits.
			Find<Button>(editor, "removeButton").PerformClick();

			Find<Button>(editor, "addVariantButton").PerformClick();
			Assert.Equal(3, list.Items.Count);
			Click(list, "Oxy 20mm");
			Find<Button>(editor, "deleteButton").PerformClick();
			Assert.Equal(2, list.Items.Count);
			Click(list, "Steel 12mm");
			Find<Button>(editor, "actionButton").PerformClick();

			editor.Close();
			Assert.Equal("Steel 12mm", editor.SelectedDescriptor.Name);
			List<PlasmaProcessDescr> saved = XMLOperations.Instance.ReadXml(file);
			File.Delete(file);
			// List order is not relied on, so the names are sorted. Both processes carry 1800 and
			// 2.5 because the copy was made after the edit was applied.
			Assert.Equal(new[] { "Steel 12mm", "Steel 12mm (copy)" }, saved.Select(p => p.Name).OrderBy(n => n));
			Assert.All(saved, p => Assert.Equal(1800, p.FeedRate));
			Assert.All(saved, p => Assert.Equal(2.5, p.CuttingHeight));
		}
	}
}
