/*
 * Saves the main form's window position and size, panel sizes, column widths, sort settings and
 * search panel visibility in the current user's registry under one root key, split into four
 * sub-keys. SaveConfig creates the key tree when it is missing, then opens every key writable,
 * writes the values and closes the keys again. LoadConfig does nothing when the root key is
 * absent; otherwise it opens the keys read-only and applies the stored values back onto the form.
 * OpenConfig and CloseConfig share the five key fields, so each open must be followed by a close.
 * DeleteConfig removes the whole tree.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;

namespace EzCDManager
{
    public class AppConfig
    {
        /* PROPERTIES ===================================================================*/
        internal bool ConfigExist
        {
            get
            {
                RegistryKey rKey;
                // The opened key is used only as a null test and closed at once, since an open
                // key keeps a deleted key visible.
                rKey = Registry.CurrentUser.OpenSubKey("Software\\ZalvaNo\\EzCDManager\\");
                if (rKey != null) rKey.Close();
                // rKey keeps its reference after Close, so this test still reports whether the
                // open succeeded.
                return (rKey != null);
            }
        }
        /* MEMBERS ======================================================================*/
        private RegistryKey rootKey;
        /// <summary>
        /// Together with rootKey, these hold whichever keys OpenConfig or CreateConfig set last.
        /// After CloseConfig they still refer to closed keys, so they are usable only between an
        /// open and the close that follows it.
        /// </summary>
        private RegistryKey mainWinKey;
        private RegistryKey dbViewKey;
        private RegistryKey itemViewKey;
        private RegistryKey searchViewKey;

        /// <summary>
        /// The form whose public controls and sort managers are read on save and written on load.
        /// </summary>
        MainForm appInstance;
        /* OPERATIONS ===================================================================*/

        public AppConfig(MainForm appInstance)
        {
            this.appInstance = appInstance;
        }

        /// <summary>
        /// Creates the main configuration folder and its sub-keys.
        /// </summary>
        private void CreateConfig()
        {
            // CreateSubKey opens a key that already exists or creates a missing one. It returns
            // writable keys that stay open until CloseConfig runs.
            rootKey = Registry.CurrentUser.CreateSubKey("Software\\ZalvaNo\\EzCDManager\\");
            mainWinKey = rootKey.CreateSubKey("MainWindow");
            dbViewKey = rootKey.CreateSubKey("DatabaseView");
            itemViewKey = rootKey.CreateSubKey("ItemView");
            searchViewKey = rootKey.CreateSubKey("SearchView");
        }

        /// <summary>
        /// Deletes all configuration keys.
        /// </summary>
        public void DeleteConfig()
        {
            // Opened only to test whether the root key exists, and closed again; the tree is
            // deleted through the parent key, since a key cannot delete itself.
            rootKey = Registry.CurrentUser.OpenSubKey("Software\\ZalvaNo\\EzCDManager\\", true);

            // OpenSubKey returns null for a missing key, so DeleteConfig does nothing when there
            // is no configuration.
            if (rootKey != null)
            {
                rootKey.Close();
                RegistryKey defaultFolder;
                // The parent key is opened writable because DeleteSubKeyTree needs write access to
                // the key that holds the tree.
                defaultFolder = Registry.CurrentUser.OpenSubKey("Software\\ZalvaNo", true);
                defaultFolder.DeleteSubKeyTree("EzCDManager");
                defaultFolder.Close();
            }
        }

        /// <summary>
        /// Saves current configuration into the Windows Registry.
        /// </summary>
        public void SaveConfig()
        {
            // check for registry keys
            if (!ConfigExist)
            {
                // The keys that CreateConfig opens are closed again, since OpenConfig runs next
                // and reassigns every field, so the keys always come from OpenConfig.
                CreateConfig();
                CloseConfig();
            }

            // The keys must be writable here, because SetValue on a key opened read-only throws.
            OpenConfig(true);

            try
            {
                // main window
                mainWinKey.SetValue("LOCATION_X", appInstance.Location.X);
                mainWinKey.SetValue("LOCATION_Y", appInstance.Location.Y);
                mainWinKey.SetValue("WIDTH", appInstance.Width);
                mainWinKey.SetValue("HEIGHT", appInstance.Height);
                // WindowState is an enum, not an int, so SetValue stores its text, such as
                // "Maximized". LoadConfig matches that text by name.
                mainWinKey.SetValue("WINDOW_STATE", appInstance.WindowState);

                // db view
                dbViewKey.SetValue("WIDTH", appInstance.treeViewDatabase.Width);
                dbViewKey.SetValue("HEIGHT", appInstance.treeViewDatabase.Height);
                dbViewKey.SetValue("SPLITTER_LOCATION_X", appInstance.splitterDBView.Location.X);
                dbViewKey.SetValue("SPLITTER_LOCATION_Y", appInstance.splitterDBView.Location.Y);

                // item view
                itemViewKey.SetValue("WIDTH", appInstance.listViewVolumeItemInfo.Width);
                itemViewKey.SetValue("HEIGHT", appInstance.listViewVolumeItemInfo.Height);
                itemViewKey.SetValue("COLUMN_0_WIDTH", appInstance.columnItemFileName.Width);
                itemViewKey.SetValue("COLUMN_1_WIDTH", appInstance.columnItemFileSize.Width);
                itemViewKey.SetValue("COLUMN_2_WIDTH", appInstance.columnItemFileChangedDateTime.Width);
                // SORT_COLUMN is cast straight to int on load. SORT_ORDER is read back by its
                // text: only text equal to "Descending", in any case, restores a descending sort.
                itemViewKey.SetValue("SORT_COLUMN", appInstance.itemListSortManager.Column);
                itemViewKey.SetValue("SORT_ORDER", appInstance.itemListSortManager.SortOrder);

                // search view
                searchViewKey.SetValue("VISIBLE", appInstance.panelSearch.Visible);
                searchViewKey.SetValue("WIDTH", appInstance.panelSearch.Width);
                searchViewKey.SetValue("HEIGHT", appInstance.panelSearch.Height);
                searchViewKey.SetValue("COLUMN_0_WIDTH", appInstance.columnFoundItemName.Width);
                searchViewKey.SetValue("SORT_COLUMN", appInstance.searchResultsListSortManager.Column);
                searchViewKey.SetValue("SORT_ORDER", appInstance.searchResultsListSortManager.SortOrder);
                searchViewKey.SetValue("SPLITTER_LOCATION_X", appInstance.splitterSearch.Location.X);
                searchViewKey.SetValue("SPLITTER_LOCATION_Y", appInstance.splitterSearch.Location.Y);
            }
            finally
            {
                // Every key is closed, also when a step above throws.
                CloseConfig();
            }
        }

        /// <summary>
        /// Loads settings from the Windows Registry.
        /// </summary>
        public void LoadConfig()
        {
            // With no stored configuration, the form keeps the settings it already has.
            if (!ConfigExist)
            {
                return;
            }

            // Loading only reads values, so the keys are opened read-only.
            OpenConfig(false);

            try
            {
                // main window
                appInstance.StartPosition = FormStartPosition.Manual;
                // A missing value makes GetValue return null, and the (int) cast then throws. A
                // value stored as a string also fails the cast. In both cases the finally block
                // still closes the keys, but the settings after the failing line are not applied.
                appInstance.Location = new System.Drawing.Point((int)mainWinKey.GetValue("LOCATION_X"), (int)mainWinKey.GetValue("LOCATION_Y"));
                appInstance.Width = (int)mainWinKey.GetValue("WIDTH");
                appInstance.Height = (int)mainWinKey.GetValue("HEIGHT");
                // Text that matches none of the three cases leaves the form's current window state
                // unchanged.
                switch (mainWinKey.GetValue("WINDOW_STATE").ToString())
                {
                    case "Normal":
                        appInstance.WindowState = FormWindowState.Normal;
                        break;
                    case "Maximized":
                        appInstance.WindowState = FormWindowState.Maximized;
                        break;
                    case "Minimized":
                        appInstance.WindowState = FormWindowState.Minimized;
                        break;
                }

                // db view
                appInstance.treeViewDatabase.Width = (int)dbViewKey.GetValue("WIDTH");
                appInstance.treeViewDatabase.Height = (int)dbViewKey.GetValue("HEIGHT");
                appInstance.splitterDBView.Location = new System.Drawing.Point((int)dbViewKey.GetValue("SPLITTER_LOCATION_X"), (int)dbViewKey.GetValue("SPLITTER_LOCATION_Y"));

                // item view
                appInstance.listViewVolumeItemInfo.Width = (int)itemViewKey.GetValue("WIDTH");
                appInstance.listViewVolumeItemInfo.Height = (int)itemViewKey.GetValue("HEIGHT");
                appInstance.columnItemFileName.Width = (int)itemViewKey.GetValue("COLUMN_0_WIDTH");
                appInstance.columnItemFileSize.Width = (int)itemViewKey.GetValue("COLUMN_1_WIDTH");
                appInstance.columnItemFileChangedDateTime.Width = (int)itemViewKey.GetValue("COLUMN_2_WIDTH");
                // The sort manager is built anew on each load, over the item list view with three
                // sort types, before the saved sort is applied to it.
                appInstance.itemListSortManager = new EV.Windows.Forms.ListViewSortManager(appInstance.listViewVolumeItemInfo, typeof(EV.Windows.Forms.ListViewTextSort), typeof(EV.Windows.Forms.ListViewFileSizeSort), typeof(EV.Windows.Forms.ListViewDateSort));
                // The stored text is upper-cased before matching. For example, "Descending"
                // becomes "DESCENDING" and gives a descending sort. Any other text gives an
                // ascending sort on the saved column.
                switch (itemViewKey.GetValue("SORT_ORDER").ToString().ToUpperInvariant())
                {
                    case "DESCENDING":
                        appInstance.itemListSortManager.Sort((int)itemViewKey.GetValue("SORT_COLUMN"), SortOrder.Descending);
                        break;
                    default:
                        appInstance.itemListSortManager.Sort((int)itemViewKey.GetValue("SORT_COLUMN"), SortOrder.Ascending);
                        break;
                }

                // search view
                appInstance.panelSearch.Visible = Boolean.Parse(searchViewKey.GetValue("VISIBLE").ToString().ToLower());
                appInstance.SetToolBarButtonPushed("SEARCH", Boolean.Parse(searchViewKey.GetValue("VISIBLE").ToString().ToLower()));
                appInstance.panelSearch.Width = (int)searchViewKey.GetValue("WIDTH");
                appInstance.panelSearch.Height = (int)searchViewKey.GetValue("HEIGHT");
                appInstance.columnFoundItemName.Width = (int)searchViewKey.GetValue("COLUMN_0_WIDTH");
                // The search results sort manager is rebuilt the same way, over
                // listViewSearchResults.
                appInstance.searchResultsListSortManager = new EV.Windows.Forms.ListViewSortManager(appInstance.listViewSearchResults, typeof(EV.Windows.Forms.ListViewTextSort), typeof(EV.Windows.Forms.ListViewFileSizeSort), typeof(EV.Windows.Forms.ListViewDateSort));
                switch (searchViewKey.GetValue("SORT_ORDER").ToString().ToUpperInvariant())
                {
                    case "DESCENDING":
                        appInstance.searchResultsListSortManager.Sort((int)searchViewKey.GetValue("SORT_COLUMN"), SortOrder.Descending);
                        break;
                    default:
                        appInstance.searchResultsListSortManager.Sort((int)searchViewKey.GetValue("SORT_COLUMN"), SortOrder.Ascending);
                        break;
                }
                // The splitter is moved after the panel size is restored, so both are applied in
                // the same pass.
                appInstance.splitterSearch.Location = new System.Drawing.Point((int)searchViewKey.GetValue("SPLITTER_LOCATION_X"), (int)searchViewKey.GetValue("SPLITTER_LOCATION_Y"));
            }
            finally
            {
                // Every key is closed, also when a value is missing or malformed.
                CloseConfig();
            }
        }

        /// <summary>
        /// Opens all keys.
        /// </summary>
        private void OpenConfig(bool writable)
        {
            // Callers check ConfigExist first, because rootKey is null when the root key is
            // missing and the next line would then throw.
            rootKey = Registry.CurrentUser.OpenSubKey("Software\\ZalvaNo\\EzCDManager\\", writable);
            mainWinKey = rootKey.OpenSubKey("MainWindow", writable);
            dbViewKey = rootKey.OpenSubKey("DatabaseView", writable);
            itemViewKey = rootKey.OpenSubKey("ItemView", writable);
            searchViewKey = rootKey.OpenSubKey("SearchView", writable);
        }

        /// <summary>
        /// Closes all keys.
        /// </summary>
        private void CloseConfig()
        {
            // CloseConfig closes the sub-keys before their root, and it needs all five fields to
            // be set.
            dbViewKey.Close();
            itemViewKey.Close();
            searchViewKey.Close();
            mainWinKey.Close();
            rootKey.Close();
        }
    }
}
