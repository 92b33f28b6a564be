/*
 * Drops the table whose name is typed, then reloads the main window's table list and closes. On
 * failure the database's message is shown and the window stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Easy_Database {
    /// <summary>
    /// Interaction logic for DropTable.xaml
    /// </summary>
    public partial class DropTable : Window {

        MainWindow MainWindowRef;

        public DropTable(MainWindow mainWindow) {
            InitializeComponent();
            MainWindowRef = mainWindow;
        }

        private void btn_DropTable_Click(object sender, RoutedEventArgs e) {
            try {
                DatabaseHandler.RunQuery(Query.DropTable(txt_TableName.Text));
                MainWindowRef.LoadDatabaseFile(DatabaseHandler.GetDatabaseFileName());
                Close();
            }
            catch (Exception error) {
                MessageBox.Show("Error: " + error.Message);
            }
        }
    }
}
