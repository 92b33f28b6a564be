/*
 * Shows the tables of one SQL Server Compact file and lets the user edit a chosen table in a grid.
 * At start it connects to Test1.sdf beside the executable. The dialogs receive this window and
 * call LoadDatabaseFile after they change the schema. Picking a table loads it through
 * DatabaseHandler into the grid, and edits are written back when the current cell changes or from
 * the update menu. All work goes through DatabaseHandler's single static connection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Data.SqlServerCe;
using System.Data;
using System.Diagnostics; 
using System.IO;

namespace Easy_Database {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Set while LoadDatabaseFile adds items, so the selection changes from refilling the list
        /// load no table; it is static, so every MainWindow shares it.
        /// </summary>
        private static Boolean FreezeTableList = false;

        public MainWindow() {
            InitializeComponent();

            // On startup the window connects to Test1.sdf beside the executable, by its full path.
            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Test1.sdf";
            Console.WriteLine(path);
            // CreateConnection only builds the connection; LoadDatabaseFile opens and closes it
            // for its query and uses the path just for the title.
            DatabaseHandler.CreateConnection(path, "");
            LoadDatabaseFile(path);
        }

        //CREATE NEW DATABASE
        private void Menu_CreateNewDatabase(object sender, RoutedEventArgs e) {
            CreateNewDatabase createNewDatabase = new CreateNewDatabase(this);
            createNewDatabase.Show();
        }

        //OPEN DATABASE FILE
        private void Menu_OpenDatabaseFile(object sender, RoutedEventArgs e) {
            string databaseFullPathName = DatabaseHandler.OpenDatabaseFile();
            // An empty string means the dialog was cancelled, and the old connection and list
            // stay.
            if (databaseFullPathName != "") LoadDatabaseFile(databaseFullPathName);
        }

        //UPDATE DATABASE FILE
        private void Menu_UpdateDatabaseFile(object sender, EventArgs e) {
            SaveChanges();
        }

        //CREATE NEW TABLE
        private void Menu_CreateNewTable(object sender, RoutedEventArgs e) {
            CreateNewTable createNewTable = new CreateNewTable(this);
            createNewTable.Show();
        }

        //CREATE EXAMPLE TABLE
        private void Menu_CreateExampleTable(object sender, RoutedEventArgs e) {
            try {
                DatabaseHandler.RunQuery(Query.CreateExampleTable());
                // Reload so ExampleTable appears in the list; a second click fails because the
                // table already exists, and that message is shown.
                LoadDatabaseFile(DatabaseHandler.GetDatabaseFileName());
            }
            catch (Exception error) {
                MessageBox.Show("Error: " + error.Message);
            }
        }

        //DROP TABLE
        private void Menu_DropTable(object sender, RoutedEventArgs e) {
            DropTable dropTable = new DropTable(this);
            dropTable.Show();
        }

        //HELP
        private void Menu_Help(object sender, RoutedEventArgs e) {
            Help();
        }

        //EXIT
        private void Menu_Exit(object sender, EventArgs e) {
            Application.Current.Shutdown();
        }

        private void List_Table_SelectionChange(object sender, SelectionChangedEventArgs e) {
            if (FreezeTableList == false) PopulateDataGrid();
        }

        private void dataGrid_CurrentCellChanged(object sender, System.EventArgs e) {
            // Each move of the grid's current cell writes all pending changes of the loaded table,
            // not just the edited cell.
            SaveChanges();
        }

        private void Help() {
            // Help.htm is looked up in the current working directory, which need not be the
            // executable's folder.
            string URL = "\"file:///" + Environment.CurrentDirectory.Replace(@"\", "/") + "/Help.htm\"";
            Process.Start(URL);

        }

        /// <summary>
        /// ItemsSource is null until a table has been picked; UpdateDatabase then does nothing only
        /// if no table was ever loaded. A change the database refuses is shown, and tried again at
        /// the next save.
        /// </summary>
        private void SaveChanges() {
            try {
                DatabaseHandler.UpdateDatabase((DataView)dataGrid.ItemsSource);
            }
            catch (Exception error) {
                MessageBox.Show("Error: " + error.Message);
            }
        }

        private void LoadDatabase() {
            string databaseFullPathName = DatabaseHandler.OpenDatabaseFile();
            if (databaseFullPathName != "") LoadDatabaseFile(databaseFullPathName);
        }

        public void LoadDatabaseFile(string databaseFullPathName) {
            // The list comes from the file DatabaseHandler is connected to, whatever the argument
            // names.
            string[][] results = DatabaseHandler.SQLGetInfo(Query.TableNameList());
            // Clear runs before the freeze is set; if a table was selected, the resulting
            // selection change reaches PopulateDataGrid, where the null SelectedItem throws and is
            // only logged.
            list_Tables.Items.Clear();

            // SQLGetInfo returns null when the query fails: the list is then left empty.
            if (results == null) {
                MessageBox.Show("Error: Could not read the tables of " + databaseFullPathName);
                results = new string[0][];
            }

            FreezeTableList = true;
            for (int i = 0; i < results.Length; i++) {
                // Each row from TableNameList has one column, TABLE_NAME.
                list_Tables.Items.Add(results[i][0]);
            }
            FreezeTableList = false;

            this.Title = databaseFullPathName;
        }

        private void PopulateDataGrid() {
            try {
                string selectedName = list_Tables.SelectedItem.ToString();
                DatabaseHandler.GetTargetTable_FromConnectedDatabase_StoreAsDataSet(selectedName);
                // AddNew begins a new row in the view before it is bound, so the grid opens with
                // that row in it.
                DatabaseHandler.AddRowTo_DataView(DatabaseHandler.GetTable_DataView());
                dataGrid.ItemsSource = DatabaseHandler.GetTable_DataView();
            }
            catch (Exception error) {
                Console.WriteLine("Error on Table List Selection Change !!! " + error.Message);
            }
        }
    }
}
