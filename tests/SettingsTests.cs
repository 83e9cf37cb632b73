/*
 * Tests the CiFormSettingsCtrl settings control and the CTree store beneath it. Forms carrying the
 * control are shown, changed and closed, then built again under the same Name and directory, to
 * see which values come back from the executable-named XML file. Further tests cover named files,
 * the right-click menu, ControlToXml and ControlFromXml on a bare control tree, and
 * StringCompression with both algorithms. The CTree tests cover round trips of every value type,
 * failing loads, and display in a PropertyGrid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pribevio;
using Pribevio.AppSettings;
using Pribevio.Compression;
using Xunit;

/// <summary>
/// Holds one control of each kind the round-trip test restores, plus txzSecret, which that test
/// expects back empty. The fields are public, so tests change them directly.
/// </summary>
public class SettingsTestForm : Form
{
    public TextBox txtName = new TextBox() { Name = "txtName" };
    public TextBox txzSecret = new TextBox() { Name = "txzSecret" };
    public CheckBox chkOption = new CheckBox() { Name = "chkOption" };
    public RadioButton rbOne = new RadioButton() { Name = "rbOne", Checked = true };
    public RadioButton rbTwo = new RadioButton() { Name = "rbTwo" };
    public ComboBox cbColorMRU = new ComboBox() { Name = "cbColorMRU" };
    public NumericUpDown numCount = new NumericUpDown() { Name = "numCount", Maximum = 1000 };
    public TabControl tabs = new TabControl() { Name = "tabs" };
    /// <summary>
    /// The fixed size leaves room for the splitter distance of 70 that the round-trip test sets.
    /// </summary>
    public SplitContainer split = new SplitContainer() { Name = "split", Size = new Size(200, 60) };
    public CiFormSettingsCtrl settings = new CiFormSettingsCtrl();

    public SettingsTestForm(string name, string dir)
    {
        Name = name;
        StartPosition = FormStartPosition.Manual;
        Bounds = new Rectangle(10, 10, 300, 260);
        cbColorMRU.Items.AddRange(new object[] { "red", "green" });
        tabs.TabPages.Add("one");
        tabs.TabPages.Add("two");
        GroupBox group = new GroupBox() { Name = "group" };
        group.Controls.AddRange(new Control[] { rbOne, rbTwo });
        Controls.AddRange(new Control[] { txtName, txzSecret, chkOption, group, cbColorMRU, numCount, tabs, split });
        // filePath points at the test's own fresh directory, so runs don't share a settings file.
        settings.filePath = dir;
        Controls.Add(settings);
    }
}

// a form of the program as designed: the settings control hooks only direct subclasses of Form
public class DesignedForm : Form
{
    /// <summary>
    /// The combo box starts on Rome, and the check box is added only when asked, so a later build
    /// can hold a control the saved file has never seen.
    /// </summary>
    public DesignedForm(string name, string dir, bool withCheckBox)
    {
        Name = name;
        StartPosition = FormStartPosition.Manual;
        Bounds = new Rectangle(50, 60, 480, 380);
        ComboBox cb = new ComboBox() { Name = "cbCityMRU" };
        cb.Items.AddRange(new object[] { "Bern", "Rome" });
        cb.SelectedIndex = 1;
        Controls.AddRange(new Control[] { new TextBox() { Name = "txtNote", Text = "designed" }, cb });
        if (withCheckBox)
            Controls.Add(new CheckBox() { Name = "chkNew", Checked = true });
        Controls.Add(new CiFormSettingsCtrl() { filePath = dir });
    }
}

// a form of the program derived from another of its forms
public class DerivedForm : DesignedForm
{
    public DerivedForm(string dir) : base("DerivedForm", dir, false)
    {
    }
}

public class SettingsTests
{
    static string DefaultFile(string dir)
    {
        // The default settings file lies in filePath and is named after the running executable,
        // with an .xml extension.
        return Path.Combine(dir, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FormRestoresItsControlsOnLoadAndSavesThemOnClose(bool compress)
    {
        string dir = Helpers.TempDir();
        SettingsTestForm f1 = new SettingsTestForm("SettingsTestForm", dir);
        f1.settings.Compress = compress;
        f1.Show();
        f1.txtName.Text = "typed";
        f1.txzSecret.Text = "not kept";
        f1.chkOption.Checked = true;
        f1.rbTwo.Checked = true;
        f1.cbColorMRU.Items.Add("blue");
        f1.cbColorMRU.SelectedIndex = 2;
        f1.numCount.Value = 42;
        f1.tabs.SelectedIndex = 1;
        f1.split.SplitterDistance = 70;
        f1.Bounds = new Rectangle(30, 40, 320, 280);
        // Closing writes the tracked values to the default file.
        f1.Close();

        string text = File.ReadAllText(DefaultFile(dir));
        // A compressed file is not plain XML, so it lacks the declaration.
        Assert.Equal(!compress, text.StartsWith("<?xml"));

        SettingsTestForm f2 = new SettingsTestForm("SettingsTestForm", dir);
        f2.settings.Compress = compress;
        f2.Show();
        Assert.Equal("typed", f2.txtName.Text);
        // txzSecret comes back empty, so its text is not kept. The radio choice, the added MRU
        // item, the tab, the splitter and the form bounds are all restored.
        Assert.Equal("", f2.txzSecret.Text);
        Assert.True(f2.chkOption.Checked);
        Assert.True(f2.rbTwo.Checked);
        Assert.Equal(new object[] { "red", "green", "blue" }, new ArrayList(f2.cbColorMRU.Items).ToArray());
        Assert.Equal("blue", f2.cbColorMRU.SelectedItem);
        Assert.Equal(42m, f2.numCount.Value);
        Assert.Equal(1, f2.tabs.SelectedIndex);
        Assert.Equal(70, f2.split.SplitterDistance);
        Assert.Equal(new Rectangle(30, 40, 320, 280), f2.Bounds);
        f2.Close();
    }

    [Fact]
    public void ShorterMruListInTheFileDropsTheOtherEntriesAndKeepsTheSelection()
    {
        string dir = Helpers.TempDir();
        SettingsTestForm f1 = new SettingsTestForm("SettingsTestForm", dir);
        f1.Show();
        f1.cbColorMRU.Items.Clear();
        f1.cbColorMRU.Items.Add("cyan");
        f1.cbColorMRU.SelectedIndex = 0;
        f1.Close();

        SettingsTestForm f2 = new SettingsTestForm("SettingsTestForm", dir);
        f2.Show();
        // The file's list replaces the one the form was built with, red and green included, and
        // its selection is applied to the restored list.
        Assert.Equal(new object[] { "cyan" }, new ArrayList(f2.cbColorMRU.Items).ToArray());
        Assert.Equal("cyan", f2.cbColorMRU.SelectedItem);
        f2.Close();
    }

    [Fact]
    public void ControlsThatTheFileHoldsNoValueForKeepTheirDesignedValues()
    {
        string dir = Helpers.TempDir();
        Form one = new DesignedForm("FormOne", dir, false);
        one.Show();
        one.Controls["txtNote"].Text = "typed";
        one.Close();

        // FormTwo has no section in the file and keeps everything as built. FormOne gets back its
        // typed note. chkNew, unknown to the file, keeps its designed Checked state in both.
        foreach (string name in new[] { "FormTwo", "FormOne" })
        {
            Form f = new DesignedForm(name, dir, true);
            f.Show();
            ComboBox cb = (ComboBox)f.Controls["cbCityMRU"];
            Assert.Equal(f.Name == "FormOne" ? "typed" : "designed", f.Controls["txtNote"].Text);
            Assert.True(((CheckBox)f.Controls["chkNew"]).Checked);
            Assert.Equal(new object[] { "Bern", "Rome" }, new ArrayList(cb.Items).ToArray());
            Assert.Equal("Rome", cb.SelectedItem);
            Assert.Equal(new Rectangle(50, 60, 480, 380), f.Bounds);
            f.Close();
        }
    }

    [Fact]
    public void SaveAsAndLoadFromANamedFileForFormsOfTheSameNameOrShared()
    {
        string dir = Helpers.TempDir();
        string file = Path.Combine(dir, "named.xml");
        SettingsTestForm main = new SettingsTestForm("MainForm", dir);
        SettingsTestForm shared = new SettingsTestForm("SharedForm", dir);
        SettingsTestForm own = new SettingsTestForm("OwnForm", dir);
        // With SharedFile false, own takes no part in the named file.
        own.settings.SharedFile = false;
        main.Show();
        shared.Show();
        own.Show();
        try
        {
            main.txtName.Text = "main";
            shared.txtName.Text = "shared";
            own.txtName.Text = "own";
            // SaveAs, called from one form, writes the values of the shown forms that share the
            // file.
            main.settings.SaveAs(file);
            Assert.True(File.Exists(file));

            main.txtName.Text = shared.txtName.Text = own.txtName.Text = "changed";
            // LoadFrom restores main and shared but leaves own unchanged.
            main.settings.LoadFrom(file);
            Assert.Equal("main", main.txtName.Text);
            Assert.Equal("shared", shared.txtName.Text);
            Assert.Equal("changed", own.txtName.Text);

            // A missing file, and content that is neither XML nor compressed, both throw a plain
            // Exception.
            Assert.Throws<Exception>(() => main.settings.LoadFrom(Path.Combine(dir, "missing.xml")));
            string bad = Path.Combine(dir, "bad.xml");
            File.WriteAllText(bad, "neither xml nor compressed");
            Assert.Throws<Exception>(() => main.settings.LoadFrom(bad));
        }
        finally
        {
            main.Close();
            shared.Close();
            own.Close();
        }
    }

    [Fact]
    public void RightClickMenuOpensTheLoadAndSaveDialogs()
    {
        SettingsTestForm f = new SettingsTestForm("MenuForm", Helpers.TempDir());
        f.Show();
        try
        {
            // a cancelled open dialog loads the file it started from
            f.settings.Save();
            Assert.Equal("Load Settings...", f.ContextMenu.MenuItems[0].Text);
            // Each menu item opens one modal dialog, whose title CloseDialogs returns after
            // cancelling it.
            Assert.Equal(new[] { "Open Settings ..." }, Helpers.CloseDialogs(() => f.ContextMenu.MenuItems[0].PerformClick()));
            Assert.Equal(new[] { "Save Settings As ..." }, Helpers.CloseDialogs(() => f.ContextMenu.MenuItems[1].PerformClick()));
        }
        finally
        {
            f.Close();
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ControlToXmlAndBack(bool compress)
    {
        Panel panel = new Panel() { Name = "panel" };
        TextBox box = new TextBox() { Name = "box", Text = "first" };
        CheckBox check = new CheckBox() { Name = "check", Checked = true };
        panel.Controls.AddRange(new Control[] { box, check });

        // The static pair works on any control tree, here a bare panel with no settings control in
        // it.
        string xml = CiFormSettingsCtrl.ControlToXml(panel, compress);
        Assert.Equal(!compress, xml.StartsWith("<?xml"));

        box.Text = "second";
        check.Checked = false;
        // ControlFromXml returns true after restoring the values. For text that isn't settings it
        // returns false and changes nothing.
        Assert.True(CiFormSettingsCtrl.ControlFromXml(panel, xml));
        Assert.Equal("first", box.Text);
        Assert.True(check.Checked);

        Assert.False(CiFormSettingsCtrl.ControlFromXml(panel, "not settings"));
        Assert.Equal("first", box.Text);

        // a form whose class derives from another form class is used directly too
        Form derived = new DerivedForm(Helpers.TempDir());
        string formXml = CiFormSettingsCtrl.ControlToXml(derived, compress);
        derived.Controls["txtNote"].Text = "changed";
        Assert.True(CiFormSettingsCtrl.ControlFromXml(derived, formXml));
        Assert.Equal("designed", derived.Controls["txtNote"].Text);
    }

    [Theory]
    [InlineData(CompressionAlgorithm.GZip)]
    [InlineData(CompressionAlgorithm.Deflate)]
    public void StringCompressionBothWays(CompressionAlgorithm alg)
    {
        // the surrogate pair takes bytes 6 to 9, across the first 8-byte read
        string text = "Grü\U0001F600ße, settings " + new string('x', 500);
        string packed, plain, any;
        Assert.True(StringCompression.CompressString(text, out packed, alg));
        // The long run of x must compress to less than the text's length.
        Assert.True(packed.Length < text.Length);
        Assert.True(StringCompression.DecompressString(packed, out plain, alg));
        Assert.Equal(text, plain);
        // The overload without an algorithm still recovers the text from the packed string.
        Assert.True(StringCompression.DecompressString(packed, out any));
        Assert.Equal(text, any);
        // Text that isn't base64 makes DecompressString return false rather than throw.
        Assert.False(StringCompression.DecompressString("not base64 !", out any));
    }

    [Fact]
    public void TreeKeepsEveryNamedTypeThroughSaveAndLoad()
    {
        string dir = Helpers.TempDir();
        CTree tree = new CTree();
        // Init sets the directory and file name that Save and Load use.
        tree.Init(dir, "types.xml");
        // an empty form, list or collection is a self-closing element, and the next one follows it
        tree.Forms.Add("Empty");
        CItems items = tree.Forms.Add("Types").Items;
        items.Add("emptyList", new ArrayList());
        items.Add("emptyItems", new CItems(tree));
        object[] values = { true, (byte)7, 'c', new DateTime(2026, 12, 13, 15, 30, 0), 12.5m, 2.25, (short)-3, 123456, 9876543210L,
            1.5f, (ushort)3, (uint)4, (ulong)5, "text", new Size(3, 4), new Point(-5, 6), Color.FromArgb(10, 20, 30, 40) };
        for (int i = 0; i < values.Length; i++)
            items.Add("v" + i, values[i]);
        // Add returns the new item, so Description can be set on it; the third argument becomes
        // its Tag.
        items.Add("font", new Font(FontFamily.GenericSansSerif, 9.75f, FontStyle.Bold), "the tag").Description = "the description";
        items.Add("list", new ArrayList() { 1, 2, 3 });
        CItems nested = new CItems(tree);
        nested.Add("inner", 99);
        items.Add("nested", nested);
        Assert.True(tree.Save());

        CTree back = new CTree();
        back.Init(dir, "types.xml");
        Assert.True(back.Load());
        // Forms.Add returns the loaded section of that name rather than a new one, as the next
        // test checks with Assert.Same.
        CItems got = back.Forms.Add("Types").Items;
        Assert.Empty((ArrayList)got["emptyList"].Value);
        Assert.Empty((CItems)got["emptyItems"].Value);
        for (int i = 0; i < values.Length; i++)
        {
            // Each value comes back with its exact type, so bytes, shorts and unsigned numbers are
            // not widened, and Size, Point and Color round-trip.
            Assert.Equal(values[i].GetType(), got["v" + i].Value.GetType());
            Assert.Equal(values[i], got["v" + i].Value);
        }
        Font font = (Font)got["font"].Value;
        Assert.Equal(9.75f, font.Size);
        Assert.Equal(FontStyle.Bold, font.Style);
        Assert.Equal("the tag", got["font"].Tag);
        Assert.Equal("the description", got["font"].Description);
        Assert.Equal(new ArrayList() { 1, 2, 3 }, (ArrayList)got["list"].Value);
        Assert.Equal(99, ((CItems)got["nested"].Value)["inner"].Value);
    }

    [Fact]
    public void TreeLoadFailsForAMissingOrUnreadableFileAndReadsPlainOrCompressed()
    {
        string dir = Helpers.TempDir();
        CTree tree = new CTree();
        tree.Init(dir, "missing.xml");
        // Load returns false for a missing file and for content it can't read; GetXmlReaderRaw
        // gives null for the latter.
        Assert.False(tree.Load());
        File.WriteAllText(tree.xmlFileName, "garbage");
        Assert.False(tree.Load());
        Assert.Null(tree.GetXmlReaderRaw(tree.xmlFileName));

        tree.Forms.Add("A").Items.Add("x", 1);
        // Removing a name that isn't present doesn't throw.
        tree.Forms.Remove("unknown");
        Assert.Same(tree.Forms.Add("A"), tree.Forms.Add("A"));
        foreach (bool compress in new[] { false, true })
        {
            // The same tree is saved plain and then compressed, and each time a fresh tree loads
            // it.
            tree.compress = compress;
            Assert.True(tree.Save());
            Assert.NotNull(tree.GetXmlReaderRaw(tree.xmlFileName));
            CTree back = new CTree();
            back.Init(dir, "missing.xml");
            Assert.True(back.Load());
            Assert.Equal(1, back.Forms.Add("A").Items["x"].Value);
        }
    }

    [Fact]
    public void PropertyGridShowsTheSectionsAndTheirItems()
    {
        CTree tree = new CTree();
        tree.Forms.Add("First").Items.Add("count", 3);
        tree.Forms.Add("Second").Items.Add("name", "value");
        using (Form host = new Form())
        {
            PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill };
            host.Controls.Add(grid);
            host.Show();
            // The Forms collection shows each section as an expandable grid entry, with its items
            // as child entries carrying their values.
            grid.SelectedObject = tree.Forms;
            GridItem root = grid.SelectedGridItem;
            // Climbs to the grid's root so that Find searches every category.
            while (root.Parent != null)
                root = root.Parent;
            GridItem section = Find(root, "First");
            Assert.NotNull(section);
            Assert.True(section.Expandable);
            GridItem item = Find(section, "count");
            Assert.NotNull(item);
            Assert.Equal(3, item.Value);
            Assert.NotNull(Find(root, "Second"));
        }
    }

    static GridItem Find(GridItem parent, string label)
    {
        foreach (GridItem child in parent.GridItems)
        {
            if (child.Label == label)
                return child;
            // Find descends into category rows only, so it checks a section's own items without
            // looking inside other expandable values.
            GridItem inner = child.GridItemType == GridItemType.Category ? Find(child, label) : null;
            if (inner != null)
                return inner;
        }
        return null;
    }
}
