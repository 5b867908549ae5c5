/*
 * Drives a shown MainForm through its toolbar handlers, tree, lists and dialogs, and checks both
 * the XML database and what is displayed. Private fields and handlers are reached through
 * reflection with Field and Call. Modal dialogs block the call that opens them, so Answer queues
 * button clicks on a UI timer before that call. Most tests start from LoadArchive, which loads a
 * fixed database holding one volume, one directory of four files and an empty subdirectory.
 * Dispose clears DocumentNeedSave before disposing the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EzCDManager;
using Xunit;

public class MainFormTests : IDisposable
{
    /// <summary>
    /// These FILETIME values all differ, so sorting by date gives exactly one order. They are used
    /// for creation_time, scan_time and last_write_time in Archive.
    /// </summary>
    static readonly long Dec2004 = new DateTime(2004, 12, 1).ToFileTime(), Nov2004 = new DateTime(2004, 11, 30).ToFileTime();
    static readonly long Jan2005 = new DateTime(2005, 1, 5).ToFileTime(), Feb2005 = new DateTime(2005, 2, 1).ToFileTime();
    /// <summary>
    /// The file sizes cover each display unit: 900 gives "900 Bytes", 1536 gives "1.5 KB", 2097152
    /// gives "2.0 MB" and 1073741824 gives "1.0 GB". The volume and "docs" sizes are their sum,
    /// 1075841412.
    /// </summary>
    static readonly string Archive = "<ezcdmanager><database id='Archive' creation_time='" + Dec2004 + "' version='1.0' size='0' notes=''>"
        + "<volume id='Disc1' scan_time='" + Jan2005 + "' is_borrowed='False' borrowed_to='' notes='holiday pictures' size='1075841412'>"
        + "<directory id='docs' last_write_time='" + Jan2005 + "' size='1075841412' notes=''>"
        + "<file id='report.txt' size='1536' last_write_time='" + Dec2004 + "' notes=''/>"
        + "<file id='Report 2005.txt' size='2097152' last_write_time='" + Feb2005 + "' notes='final version'/>"
        + "<file id='notes.txt' size='900' last_write_time='" + Jan2005 + "' notes=''/>"
        + "<file id='movie.avi' size='1073741824' last_write_time='" + Nov2004 + "' notes=''/>"
        + "<directory id='old' last_write_time='" + Nov2004 + "' size='0' notes=''/></directory></volume></database></ezcdmanager>";

    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test gets its own MainForm.
    /// </summary>
    readonly MainForm form = new MainForm();

    public MainFormTests()
    {
        // Showing the form creates the control handles that Visible checks, label editing and node
        // bounds depend on.
        form.Show();
    }

    public void Dispose()
    {
        form.DocumentNeedSave = false;
        form.Dispose();
    }

    static object Field(object target, string name)
    {
        // Finds only non-public instance fields declared on the runtime type. An unknown name
        // gives a null FieldInfo, and the call then throws NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    static object Call(object target, string name, params object[] args)
    {
        // Exceptions thrown by the invoked method arrive wrapped in TargetInvocationException,
        // which is why the save failure is checked with ThrowsAny.
        return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    // Clicks the named buttons, one a timer tick, in the modal dialogs that the next call opens;
    // prepare sees the first dialog before its button is clicked.
    static void Answer(Action<Form> prepare, params string[] buttons)
    {
        Queue<string> queue = new Queue<string>(buttons);
        // A Windows Forms Timer ticks on the UI thread, and ticks keep arriving while a modal
        // dialog runs its own message loop, so the handler can click inside that dialog.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            // ToList takes a snapshot, because a click can close a dialog and change
            // Application.OpenForms.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // Removing "&" lets "Add" match a caption with a mnemonic such as "&Add". Peek
                // leaves the name queued until a button is found.
                Button button = Buttons(dialog).FirstOrDefault(b => b.Text.Replace("&", "") == queue.Peek());
                // A dialog without the wanted button is skipped. If no dialog matches, the next
                // tick tries again.
                if (button == null) continue;
                if (prepare != null) prepare(dialog);
                prepare = null;
                queue.Dequeue();
                // The timer stops once the last name is taken, before the click, so it cannot fire
                // into a later, unrelated dialog.
                if (queue.Count == 0) timer.Stop();
                button.PerformClick();
                return;
            }
        };
        // The timer must be started before the blocking call that opens the dialog, which is why
        // Answer is always called first.
        timer.Start();
    }

    static IEnumerable<Button> Buttons(Control parent)
    {
        // Searches depth first, taking a control's direct buttons before those inside nested
        // containers.
        return parent.Controls.OfType<Button>().Concat(parent.Controls.Cast<Control>().SelectMany(Buttons));
    }

    void ClickToolBar(ToolBarButton button)
    {
        // Calls the toolbar handler with the toolbar as sender, just as a real button click would.
        Call(form, "mainToolBar_ButtonClick", form.mainToolBar, new ToolBarButtonClickEventArgs(button));
    }

    XmlDocument LoadArchive()
    {
        XmlDocument database = new XmlDocument();
        database.LoadXml(Archive);
        form.LoadVolumeDatabase(database, null, false);
        // Expanding every node gives the nodes real bounds, which the right-click and drop tests
        // use to hit-test.
        form.treeViewDatabase.ExpandAll();
        return database;
    }

    TreeNode Node(string xpath)
    {
        // Maps an XPath result in the active database to the tree node whose Tag holds it. The
        // result is null when nothing matches.
        return form.treeViewDatabase.GetNodeByTag(form.GetActiveDatabase().SelectSingleNode(xpath));
    }

    string[] Column(ListView list, int column)
    {
        return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
    }

    [Fact]
    public void StartShowsMenusToolBarTreeListAndReady()
    {
        Assert.Equal(new[] { "&Database", "&Help" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        Assert.Equal(8, form.mainToolBar.Buttons.Count);
        Assert.True(form.treeViewDatabase.Visible && form.listViewVolumeItemInfo.Visible);
        Assert.Equal("Ready", form.statusBarPanelMessage.Text);
    }

    [Fact]
    public void NewDatabaseShowsOneRootAndEnablesSaving()
    {
        ClickToolBar(form.buttonNewDatabase);
        // A new database shows a single root node named "New Database".
        Assert.Equal(new[] { "New Database" }, form.treeViewDatabase.Nodes.Cast<TreeNode>().Select(n => n.Text));
        Assert.True(form.buttonSaveDatatbase.Enabled && form.buttonSaveAs.Enabled);
    }

    [Fact]
    public void AddVolumeScansTheDriveIntoTheDatabase()
    {
        string previous = Environment.CurrentDirectory;
        try
        {
            string media = VolumeInfoTests.MakeDrives("D HOLIDAY2004");
            File.WriteAllText(Path.Combine(media, "readme.txt"), "hello");
            Directory.CreateDirectory(Path.Combine(media, "photos"));
            File.WriteAllBytes(Path.Combine(media, "photos", "a.jpg"), new byte[3000]);
            Directory.CreateDirectory(Path.Combine(media, "empty"));

            // The dialog selects the first volume and fills in its label, so clicking Add records
            // it under that name.
            Answer(null, "Add");
            ClickToolBar(form.buttonAddVolume);

            XmlElement volume = (XmlElement)form.GetActiveDatabase().SelectSingleNode("/ezcdmanager/database/volume");
            // The size 3005 is the 5 bytes of readme.txt plus the 3000 bytes of a.jpg. The "empty"
            // directory contributes 0.
            Assert.Equal(new[] { "HOLIDAY2004", "False", "", "", "3005" },
                new[] { "id", "is_borrowed", "borrowed_to", "notes", "size" }.Select(volume.GetAttribute));
            Assert.True(long.Parse(volume.GetAttribute("scan_time")) > 0);
            Assert.Equal("3000", volume.SelectSingleNode("directory[@id='photos']/@size").Value);
            Assert.Equal("0", volume.SelectSingleNode("directory[@id='empty']/@size").Value);
            XmlElement file = (XmlElement)volume.SelectSingleNode("directory/file[@id='a.jpg']");
            Assert.Equal("3000", file.GetAttribute("size"));
            Assert.Equal(File.GetLastWriteTime(Path.Combine(media, "photos", "a.jpg")).ToFileTime().ToString(), file.GetAttribute("last_write_time"));
            Assert.Equal("HOLIDAY2004", form.treeViewDatabase.GetNodeByTag(volume).Text);
            Assert.NotNull(form.treeViewDatabase.GetNodeByTag(file));
            Assert.True(form.buttonSaveDatatbase.Enabled);

            // The name " " trims to nothing, so Add is ignored and Cancel closes the dialog; only
            // the first volume remains.
            Answer(dialog => ((TextBox)Field(dialog, "textBoxVolumeName")).Text = " ", "Add", "Cancel");
            ClickToolBar(form.buttonAddVolume);
            Assert.Single(form.GetActiveDatabase().SelectNodes("//volume").Cast<XmlNode>());
        }
        finally
        {
            // The current directory is restored even when an assertion fails, so later tests start
            // from the same place.
            Environment.CurrentDirectory = previous;
        }
    }

    [Fact]
    public void SelectingADirectoryListsItsFilesAndAFileListsItself()
    {
        LoadArchive();
        form.treeViewDatabase.SelectedNode = Node("//directory[@id='docs']");
        ListViewItem report = form.listViewVolumeItemInfo.Items.Cast<ListViewItem>().Single(i => i.Text == "report.txt");
        // The four files are listed, but not the "old" subdirectory. The 1536-byte file is shown
        // as "1.5 KB".
        Assert.Equal(4, form.listViewVolumeItemInfo.Items.Count);
        Assert.Equal(new[] { "report.txt", "1.5 KB", DateTime.FromFileTime(Dec2004).ToString() }, report.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

        form.treeViewDatabase.SelectedNode = Node("//file[@id='movie.avi']");
        Assert.Equal(new[] { "movie.avi" }, Column(form.listViewVolumeItemInfo, 0));
    }

    [Fact]
    public void ColumnHeaderClicksSortTheFileListBySizeAndDate()
    {
        LoadArchive();
        form.treeViewDatabase.SelectedNode = Node("//directory[@id='docs']");
        ListView list = form.listViewVolumeItemInfo;
        // Names sort ascending without regard to case. "Report 2005.txt" comes before "report.txt"
        // because the space (32) is lower than the dot (46) at the first position where they
        // differ.
        Assert.Equal(new[] { "movie.avi", "notes.txt", "Report 2005.txt", "report.txt" }, Column(list, 0));

        Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
        // The first click on the size column sorts by byte value rather than by text. A second
        // click on the same column reverses the order.
        Assert.Equal(new[] { "900 Bytes", "1.5 KB", "2.0 MB", "1.0 GB" }, Column(list, 1));
        Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
        Assert.Equal(new[] { "1.0 GB", "2.0 MB", "1.5 KB", "900 Bytes" }, Column(list, 1));
        Assert.Equal(SortOrder.Descending, form.itemListSortManager.SortOrder);

        Call(list, "OnColumnClick", new ColumnClickEventArgs(2));
        // The date column sorts oldest first.
        Assert.Equal(new[] { "movie.avi", "report.txt", "notes.txt", "Report 2005.txt" }, Column(list, 0));
    }

    [Fact]
    public void SearchFindsNamesAndNotesAndADoubleClickSelectsTheResult()
    {
        LoadArchive();
        // Pushed is set by hand because ClickToolBar only calls the handler and does not toggle
        // the button as a real click would.
        form.buttonSearch.Pushed = true;
        ClickToolBar(form.buttonSearch);
        ListView results = form.listViewSearchResults;
        Func<string, bool, bool, bool, bool, string[]> search = (text, files, directories, notes, wholeWord) =>
        {
            ((TextBox)Field(form, "textBoxSearchString")).Text = text;
            ((CheckBox)Field(form, "checkBoxSearchFilenames")).Checked = files;
            ((CheckBox)Field(form, "checkBoxSearchDirectory")).Checked = directories;
            ((CheckBox)Field(form, "checkBoxSearchNotes")).Checked = notes;
            ((CheckBox)Field(form, "checkBoxMatchWholeWord")).Checked = wholeWord;
            Call(form, "buttonStartSearch_Click", form, EventArgs.Empty);
            return Column(results, 0);
        };

        // An all-space search finds nothing and leaves the header as plain "Results".
        Assert.Empty(search("   ", true, true, true, false));
        Assert.Equal("Results", results.Columns[0].Text);
        // Matching ignores case, and the result count is added to the header.
        Assert.Equal(new[] { "Report 2005.txt", "report.txt" }, search("REPORT", true, false, false, false));
        Assert.Equal("Results - Found 2 items", results.Columns[0].Text);
        // A whole-word search for "Report.txt" matches only the name that equals it, not "Report
        // 2005.txt".
        Assert.Equal(new[] { "report.txt" }, search("Report.txt", true, true, false, true));
        Assert.Equal(new[] { "old" }, search("old", false, true, false, false));
        // With only file names searched, the directory "old" is not found.
        Assert.Empty(search("old", true, false, false, false));
        Assert.Equal("Results - Found 0 items", results.Columns[0].Text);
        Assert.Equal(new[] { "Disc1" }, search("holiday", false, false, true, false));
        // With whole-word matching on notes, "final" fails against "final version" and only the
        // full text matches.
        Assert.Empty(search("final", false, false, true, true));
        Assert.Equal(new[] { "Report 2005.txt" }, search("final version", false, false, true, true));

        results.Items[0].Selected = true;
        // A double-click selects the matching tree node, which in turn lists that file alone.
        Call(form, "listViewSearchResults_DoubleClick", results, EventArgs.Empty);
        Assert.Equal("Report 2005.txt", form.treeViewDatabase.SelectedNode.Text);
        Assert.Equal(new[] { "2.0 MB" }, Column(form.listViewVolumeItemInfo, 1));
    }

    [Fact]
    public void ShowInformationDescribesTheItemAndApplyWritesItBack()
    {
        LoadArchive();
        bool changed = false;
        ItemInfoForm info = new ItemInfoForm();
        info.ItemDataChanged += (s, e) => changed = true;
        info.Show(Node("//volume"));
        Func<string, string> text = name => ((Control)Field(info, name)).Text;
        // Location starts at the database name. Content counts everything below the volume:
        // "docs", "old" and the four files.
        Assert.Equal(new[] { "Volume", "\\Archive\\", "1.0 GB (1,075,841,412 Bytes)", "0 Volumes, 2 Directories, 4 Files" },
            new[] { "textBoxType", "textBoxLocation", "textBoxSize", "textBoxContent" }.Select(text));

        ((CheckBox)Field(info, "checkBoxBorrowed")).Checked = true;
        ((Control)Field(info, "textBoxBorrowedTo")).Text = "Anna";
        ((Control)Field(info, "richTextBoxNotes")).Text = "scratched";
        // Apply writes the check box as "True" into is_borrowed and raises ItemDataChanged.
        Call(info, "buttonApply_Click", Field(info, "buttonApply"), EventArgs.Empty);
        XmlElement volume = (XmlElement)form.GetActiveDatabase().SelectSingleNode("//volume");
        Assert.Equal(new[] { "True", "Anna", "scratched" }, new[] { "is_borrowed", "borrowed_to", "notes" }.Select(volume.GetAttribute));
        Assert.True(changed);
        info.Dispose();

        info = new ItemInfoForm();
        info.Show(Node("//directory[@id='docs']"));
        // For a directory, the location includes the volume's name.
        Assert.Equal(new[] { "Directory", "\\Archive\\Disc1\\", "0 Volumes, 1 Directory, 4 Files" },
            new[] { "textBoxType", "textBoxLocation", "textBoxContent" }.Select(text));
        info.Dispose();

        form.InitNewDatabase(null);
        info = new ItemInfoForm();
        info.Show(form.treeViewDatabase.Nodes[0]);
        // A fresh database reports "0 Bytes".
        Assert.Equal(new[] { "Database", "0 Bytes" }, new[] { "textBoxType", "textBoxSize" }.Select(text));
        info.Dispose();
    }

    [Fact]
    public void EditingALabelInTheTreeRenamesItInTheXml()
    {
        LoadArchive();
        Edit(Node("//volume"), "Backups");
        Assert.Equal("Backups", form.GetActiveDatabase().SelectSingleNode("//volume/@id").Value);
        Assert.True(form.buttonSaveDatatbase.Enabled && form.DocumentNeedSave);

        // An empty label is rejected, so both the tree and the XML keep "Backups".
        Edit(Node("//volume"), "");
        Assert.Equal("Backups", Node("//volume").Text);
        Assert.Equal("Backups", form.GetActiveDatabase().SelectSingleNode("//volume/@id").Value);
    }

    void Edit(TreeNode node, string label)
    {
        form.treeViewDatabase.SelectedNode = node;
        node.BeginEdit();
        Application.DoEvents();
        // During editing, the tree hosts a TextBox child that only appears after DoEvents
        // processes BeginEdit.
        form.treeViewDatabase.Controls.OfType<TextBox>().Single().Text = label;
        node.EndEdit(false);
    }

    void XmlTreeViewCall(string name, params object[] args)
    {
        typeof(XmlControls.XmlTreeView).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.treeViewDatabase, args);
    }

    [Fact]
    public void DeleteRemovesTheEntryFromTreeAndXml()
    {
        LoadArchive();
        Point p = Node("//volume").Bounds.Location + new Size(2, 2);
        // The right click selects the node under the mouse, and Delete then removes it from both
        // the XML and the tree.
        XmlTreeViewCall("OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0));
        // The context menu's Delete acts on the selected node, which the right click selected.
        form.treeViewDatabase.DeleteNode(form.treeViewDatabase.SelectedNode);
        Assert.Null(form.GetActiveDatabase().SelectSingleNode("//volume"));
        Assert.Empty(form.treeViewDatabase.Nodes[0].Nodes);
        Assert.True(form.buttonSaveDatatbase.Enabled);
    }

    [Fact]
    public void DroppingANodeOnAnotherMovesItButNeverBelowItself()
    {
        LoadArchive();
        Action<string, string> drop = (dragged, target) =>
        {
            Point p = form.treeViewDatabase.PointToScreen(Node(target).Bounds.Location + new Size(2, 2));
            XmlTreeViewCall("OnDragDrop", new DragEventArgs(new DataObject(Node(dragged)), 0, p.X, p.Y, DragDropEffects.Move, DragDropEffects.Move));
        };

        // "notes.txt" lies inside "docs", so the drop is refused: the XML is unchanged and nothing
        // is marked as needing a save.
        drop("//directory[@id='docs']", "//file[@id='notes.txt']");
        Assert.NotNull(form.GetActiveDatabase().SelectSingleNode("//volume/directory[@id='docs']/file[@id='notes.txt']"));
        Assert.False(form.DocumentNeedSave);

        // A valid drop moves the element in the XML and the node in the tree, and enables saving.
        drop("//file[@id='notes.txt']", "//directory[@id='old']");
        Assert.NotNull(form.GetActiveDatabase().SelectSingleNode("//directory[@id='old']/file[@id='notes.txt']"));
        Assert.Same(Node("//directory[@id='old']"), Node("//file[@id='notes.txt']").Parent);
        Assert.True(form.buttonSaveDatatbase.Enabled);
    }

    string SaveArchive()
    {
        LoadArchive();
        // A random file name in the temp directory keeps test runs apart.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".vdb");
        form.treeViewDatabase.ActiveXmlDocumentFileName = path;
        form.DocumentNeedSave = true;
        Assert.True((bool)Call(form, "SaveActiveDatabase", false));
        return path;
    }

    [Fact]
    public void SaveWritesTheDatabaseBZip2CompressedToItsFile()
    {
        string path = SaveArchive();
        // A target that cannot be created fails that save alone.
        form.treeViewDatabase.ActiveXmlDocumentFileName = Path.Combine(path, "x.vdb");
        // Saving under a path that uses an existing file as a directory fails. Saving again to the
        // real path still succeeds afterwards.
        Assert.ThrowsAny<Exception>(() => Call(form, "SaveActiveDatabase", false));
        form.treeViewDatabase.ActiveXmlDocumentFileName = path;
        Assert.True((bool)Call(form, "SaveActiveDatabase", false));
        MemoryStream xml = new MemoryStream();
        // The third argument makes Decompress close both streams. MemoryStream.ToArray still works
        // after the stream is closed.
        ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(File.OpenRead(path), xml, true);
        XmlDocument saved = new XmlDocument();
        // The decoded text can begin with a UTF-8 byte order mark, which LoadXml would reject, so
        // it is trimmed.
        saved.LoadXml(System.Text.Encoding.UTF8.GetString(xml.ToArray()).Trim('\uFEFF'));
        Assert.Equal(form.GetActiveDatabase().OuterXml, saved.OuterXml);
        // A successful save clears the changed flag and disables the save button.
        Assert.False(form.DocumentNeedSave || form.buttonSaveDatatbase.Enabled);
    }

    [Fact]
    public void OpenReadsASavedDatabaseBackIntoTheTree()
    {
        string path = SaveArchive();
        ClickToolBar(form.buttonNewDatabase);
        ((FileDialog)Field(form, "openFileDialog")).FileName = path;
        // Dialogs are answered in the order they appear: "No" first, then "Open".
        Answer(null, "No", "Open");
        ClickToolBar(form.buttonLoadDatabase);
        Assert.Equal("Archive", form.treeViewDatabase.Nodes[0].Text);
        Assert.Equal("Disc1", form.treeViewDatabase.Nodes[0].Nodes[0].Text);
        Assert.Equal(path, form.treeViewDatabase.ActiveXmlDocumentFileName);
        Assert.False(form.buttonSaveDatatbase.Enabled);

        ((XmlElement)form.GetActiveDatabase().SelectSingleNode("//volume")).SetAttribute("borrowed_to", "Anna");
        // A file that is not BZip2-compressed fails to open and must leave no file held open.
        string plain = path + ".xml";
        File.WriteAllText(plain, Archive);
        ((FileDialog)Field(form, "openFileDialog")).FileName = plain;
        Answer(null, "Open", "No");
        ClickToolBar(form.buttonLoadDatabase);
        // Rewriting the file succeeds only if the failed open released it. The following save
        // writes the borrowed_to value changed in memory, which shows the loaded database was
        // kept.
        File.WriteAllText(plain, "");
        Assert.True((bool)Call(form, "SaveActiveDatabase", false));
        MemoryStream xml = new MemoryStream();
        ICSharpCode.SharpZipLib.BZip2.BZip2.Decompress(File.OpenRead(path), xml, true);
        Assert.Contains("borrowed_to=\"Anna\"", System.Text.Encoding.UTF8.GetString(xml.ToArray()));
    }

    [Fact]
    public void LeavingAChangedDatabaseAsksFirst()
    {
        LoadArchive();
        form.DocumentNeedSave = true;
        Answer(null, "Cancel");
        ClickToolBar(form.buttonNewDatabase);
        // Cancel at the prompt keeps the changed database loaded.
        Assert.Equal("Archive", form.treeViewDatabase.Nodes[0].Text);

        Answer(null, "Cancel");
        form.Close();
        // Cancelling the prompt also stops the form from closing.
        Assert.True(form.Visible);

        Answer(null, "No");
        ClickToolBar(form.buttonNewDatabase);
        // "No" discards the changes and goes ahead with the new database.
        Assert.Equal("New Database", form.treeViewDatabase.Nodes[0].Text);
    }

    [Fact]
    public void ClosingSavesTheSettingsThatTheNextStartRestores()
    {
        AppConfig config = new AppConfig(form);
        config.DeleteConfig();
        form.Width = 700;
        form.buttonSearch.Pushed = true;
        ClickToolBar(form.buttonSearch);
        form.itemListSortManager.Sort(2, SortOrder.Descending);
        form.Close();
        // Closing writes the form width, the search panel state and the list sort into the
        // configuration.
        Assert.True(config.ConfigExist);

        using (MainForm next = new MainForm())
        {
            // A new MainForm already has the saved width and sort in its constructor, before it is
            // shown.
            Assert.Equal(700, next.Width);
            Assert.Equal(2, next.itemListSortManager.Column);
            Assert.Equal(SortOrder.Descending, next.itemListSortManager.SortOrder);
            next.Show();
            Assert.True(next.panelSearch.Visible);
        }
        config.DeleteConfig();
        Assert.False(config.ConfigExist);
    }

    [Fact]
    public void AboutShowsNameAndVersion()
    {
        string shown = null;
        // The prepare step reads the label before OK is clicked, after Load has filled it from the
        // main window's title.
        Answer(dialog => shown = ((Control)Field(dialog, "labelProduct")).Text, "OK");
        Call(form, "menuHelpAbout_Click", form, EventArgs.Empty);
        Assert.Equal("EzCDManager 1.0", shown);
    }
}
