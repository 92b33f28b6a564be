using System;
using System.Windows;
using System.Windows.Controls;

namespace Easy_Database {
    /// <summary>
    /// Interaction logic for CreateNewTable.xaml
    /// </summary>
    public partial class CreateNewTable : Window {

        MainWindow MainWindowRef;

        public CreateNewTable(MainWindow mainWindow) {
            InitializeComponent();
            MainWindowRef = mainWindow;
        }

        private void btn_CreateNewTable_Click(object sender, RoutedEventArgs e) {
            // Column names come from a comma separated list; a failing query is shown and the
            // window stays open.
            try {
                DatabaseHandler.RunQuery(Query.CreateNewTable_WithColumns(txt_TableName.Text, txt_ColumnNames.Text));
                MainWindowRef.LoadDatabaseFile(DatabaseHandler.GetDatabaseFileName());
                Close();
            }
            catch (Exception error) {
                MessageBox.Show("Error: " + error.Message);
            }
        }

    }
}
