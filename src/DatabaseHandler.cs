using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Data;

using Microsoft.Win32;
using System.IO;
using System.Reflection;
    
namespace Easy_Database {
    /// <summary>
    /// Holds one connection, one adapter and one data set for the whole application; opening a file
    /// or table replaces the previous ones.
    /// </summary>
    class DatabaseHandler {

        private static SqlCeConnection Conn;
        private static SqlCeDataAdapter Adapter = null;
        private static DataSet MyDataSet = null;


        /// <summary>
        /// Returns an empty string when the dialog is cancelled, and the current connection is then
        /// kept.
        /// </summary>
        public static string OpenDatabaseFile() {
            string filePath = "";
            var dialog = new OpenFileDialog();
            dialog.InitialDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            dialog.FileName = "Chose file...";
            dialog.DefaultExt = ".sdf";
            dialog.Filter = "Data Files (*.sdf)|*.sdf|All Files (*.*)|*.*";

            bool? result = dialog.ShowDialog();
            if (result == true) {
                filePath = dialog.FileName;
                CreateConnection(filePath, "");
            }

            return filePath;
        }

        public static void CreateConnection(string filename, string password) {
            // The file name is used as it is given: a full path, or a name in the current directory.
            SqlCeConnection newConnection = new SqlCeConnection("Data Source=" + filename + ";Password=" + password);

            // The connection is left closed between calls; SQLGetInfo and RunQuery open and close
            // it each time.
            if (Conn != null && Conn.State == ConnectionState.Open) Conn.Close();

            Conn = newConnection;
        }

        public static void GetTargetTable_FromConnectedDatabase_StoreAsDataSet(string tableName) {
            SqlCeCommand cmd = new SqlCeCommand(Query.SelectTable(tableName), Conn);
            Adapter = new SqlCeDataAdapter(cmd);
            Adapter.SelectCommand = cmd;

            // The builder writes INSERT and UPDATE commands from the SELECT; this needs a primary
            // key, which every table created here has as ID.
            SqlCeCommandBuilder cb = new SqlCeCommandBuilder(Adapter);
            cb.GetInsertCommand();
            cb.GetUpdateCommand();

            // A row the grid adds takes the ID that the database gave it, so that it can be changed
            // or deleted before the table is loaded again; a refused insert gets none.
            Adapter.RowUpdated += (sender, e) => {
                if (e.StatementType == StatementType.Insert && e.Errors == null && e.Row.Table.Columns.Contains("ID") && e.Row.IsNull("ID"))
                    e.Row["ID"] = new SqlCeCommand("SELECT @@IDENTITY", Conn).ExecuteScalar();
            };

            // A fresh data set each time, so Tables[0] is always the table just selected.
            MyDataSet = new DataSet();
            Adapter.Fill(MyDataSet);
        }

        public static DataSet GetTable_DataSet() {
            return MyDataSet;
        }

        public static DataTable GetTable_DataTable() {
            return MyDataSet.Tables[0];
        }

        public static DataView GetTable_DataView() {
            return MyDataSet.Tables[0].DefaultView;
        }

        public static void AddRowTo_DataView(DataView dataView) {
            dataView.AddNew();
        }

        public static string GetDatabaseFileName() {
            return Conn.Database;
        }



        /// <summary>
        /// Returns false before any table has been loaded; otherwise pending row changes are
        /// written through the adapter.
        /// </summary>
        public static bool UpdateDatabase(DataTable newTable) {
            if (MyDataSet != null) {
                Adapter.Update(newTable);
                Console.WriteLine("Updated Database (DataTable)");
                return true;
            }

            return false;
        }

        public static bool UpdateDatabase(DataView newTable) {
            if (MyDataSet != null) {
                Adapter.Update(newTable.Table);
                Console.WriteLine("Updated Database (DataView)");
                return true;
            }

            return false;
        }

        /// <summary>
        /// One string array per row, with every value turned to text (a DB null gives an empty
        /// string); returns null on any error.
        /// </summary>
        public static string[][] SQLGetInfo(string query) {
            try {
                // Open a connection
                Conn.Open();

                // Create a command and retrieve an accompanying reader
                SqlCeCommand command = new SqlCeCommand(query, Conn);
                SqlCeDataReader reader = command.ExecuteReader();

                // Read from the reader
                List<string[]> results = new List<string[]>();
                while (reader.Read()) {
                    // Store temporary results
                    string[] tempArray = new string[reader.FieldCount];

                    // For each column, read it in and store it here
                    for (int i = 0; i < reader.FieldCount; i++) {
                        tempArray[i] = "" + reader[i];
                    }

                    // Done reading row, add it to our results
                    results.Add(tempArray);
                }

                // Return our results
                return results.ToArray();
            }
            catch (Exception e) {
                Console.WriteLine("ERROR !!! " + e.ToString());
            }
            finally {
                // Done reading
                Conn.Close();
            }

            return null;
        }

        /// <summary>
        /// An exception from the query reaches the caller; the connection is closed either way.
        /// </summary>
        public static void RunQuery(string query) {
            try {
                // Open a connection
                Conn.Open();

                // Create a command
                SqlCeCommand command = new SqlCeCommand(query, Conn);

                command.ExecuteNonQuery();
            }
            finally {
                Conn.Close();
            }
        }


    }
}
