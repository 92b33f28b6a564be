/*
 * Copies the template Model.sdf from the current directory to a new ".sdf" file named by the user.
 * It then makes the copy DatabaseHandler's active connection and has the main window reload its
 * table list. An empty name or an existing file only shows a message and leaves the window open.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Easy_Database {
    /// <summary>
    /// Interaction logic for CreateNewDatabase.xaml
    /// </summary>
    public partial class CreateNewDatabase : Window {

        MainWindow MainWindowRef;

        public CreateNewDatabase(MainWindow mainWindow) {
            InitializeComponent();
            MainWindowRef = mainWindow;
        }

        private void btn_CreateFile_Click(object sender, RoutedEventArgs e) {
            // The extension is added before the check below, which tests the raw text, so "Sales"
            // becomes "Sales.sdf".
            string databaseName = txt_DatabaseName.Text + ".sdf";

            if (txt_DatabaseName.Text != string.Empty) {
                if (!File.Exists(databaseName)) {
                    File.Copy("Model.sdf", databaseName);
                    MessageBox.Show("Created new compact database file: " + databaseName);
                    // The new file becomes the active connection, and the main window shows it.
                    DatabaseHandler.CreateConnection(databaseName, "");
                    // LoadDatabaseFile reads the tables through the shared connection; the name
                    // passed only sets the main window's title.
                    MainWindowRef.LoadDatabaseFile(DatabaseHandler.GetDatabaseFileName());
                    Close();
                }
                else {
                    MessageBox.Show("File already exists!");
                }
            }
            else {
                MessageBox.Show("Error: Enter a file name!");
            }
        }


    }
}
