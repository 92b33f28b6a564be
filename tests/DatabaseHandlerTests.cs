/*
 * Runs DatabaseHandler's static jobs against a fresh copy of Model.sdf in a temporary folder of
 * its own, connecting with CreateConnection, changing the database with RunQuery or with edits
 * saved through UpdateDatabase, and checking the result by reading rows back with SQLGetInfo.
 * Dispose puts back the working directory and deletes the folder and everything in it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Easy_Database;
using Xunit;

namespace EasyDatabase.Tests {
    /// <summary>
    /// DatabaseHandler is all static, so these tests share one class and never run in parallel.
    /// Each job is called as the windows call it, on a database file made from the shipped Model.sdf.
    /// </summary>
    public class DatabaseHandlerTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own randomly named
        /// folder, created as the instance is built.
        /// </summary>
        private readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Kept because one test changes the process-wide current directory.
        /// </summary>
        private readonly string StartDirectory = Environment.CurrentDirectory;

        public void Dispose() {
            // Restored before the delete, so that later tests don't resolve bare file names inside
            // a folder that no longer exists.
            Environment.CurrentDirectory = StartDirectory;
            Directory.Delete(Folder, true);
        }

        private string ConnectNewDatabase() {
            string path = Path.Combine(Folder, "Test.sdf");
            // The file must exist first, because the connection opens it read-write and never
            // creates a missing file.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Model.sdf"), path);
            DatabaseHandler.CreateConnection(path, "");
            return path;
        }

        private static string[] TableNames() {
            // Keeps the first cell of each returned row, which is the table name.
            return DatabaseHandler.SQLGetInfo(Query.TableNameList()).Select(row => row[0]).ToArray();
        }

        [Fact]
        public void StartAndOpenDatabaseFile_ListTheTablesOfTheFileAtAFullPath() {
            string path = ConnectNewDatabase();
            DatabaseHandler.RunQuery(Query.CreateExampleTable());

            // Connecting again to the same path shows that the table was stored in the file and
            // not only in the first connection.
            DatabaseHandler.CreateConnection(path, "");

            Assert.Equal(new[] { "ExampleTable" }, TableNames());
            Assert.Equal(path, DatabaseHandler.GetDatabaseFileName());
        }

        [Fact]
        public void CreateNewDatabase_ConnectsACopyOfModelByItsBareName() {
            Environment.CurrentDirectory = Folder;
            // The bare name is resolved against the folder that was just made the current
            // directory.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Model.sdf"), "New.sdf");

            DatabaseHandler.CreateConnection("New.sdf", "");

            Assert.Empty(DatabaseHandler.SQLGetInfo(Query.TableNameList()));
        }

        [Fact]
        public void CreateNewTable_TakesBracketsInItsNameAndTrimsTheColumnNames() {
            ConnectNewDatabase();

            // A ] in the table name must survive quoting when the table is created, listed and
            // selected, and the spaces around each column name are expected to be dropped.
            DatabaseHandler.RunQuery(Query.CreateNewTable_WithColumns("my]table", " first name , last name"));

            Assert.Equal(new[] { "my]table" }, TableNames());
            DatabaseHandler.GetTargetTable_FromConnectedDatabase_StoreAsDataSet("my]table");
            Assert.Equal(new[] { "ID", "first name", "last name" },
                DatabaseHandler.GetTable_DataTable().Columns.Cast<DataColumn>().Select(column => column.ColumnName));
        }

        [Fact]
        public void CreateExampleTableThenDropTable_ListsItThenNot() {
            ConnectNewDatabase();

            DatabaseHandler.RunQuery(Query.CreateExampleTable());
            Assert.Equal(new[] { "ExampleTable" }, TableNames());

            DatabaseHandler.RunQuery(Query.DropTable("ExampleTable"));
            Assert.Empty(TableNames());
        }

        [Fact]
        public void ShowTableAndSaveEdits_StoresAddedChangedAndDeletedRows() {
            ConnectNewDatabase();
            // The name ends in ], which tests bracket escaping when the saves run.
            DatabaseHandler.RunQuery(Query.CreateNewTable_WithColumns("People]", "Full Name, Email"));

            DatabaseHandler.GetTargetTable_FromConnectedDatabase_StoreAsDataSet("People]");
            // The blank row added here becomes view[0].
            DatabaseHandler.AddRowTo_DataView(DatabaseHandler.GetTable_DataView());
            DataView view = DatabaseHandler.GetTable_DataView();
            // The grid fills the blank row, commits it, and offers the next blank row.
            DataRowView row = view[0];
            row["Full Name"] = "Ann";
            row["Email"] = "Ann@example.com";
            row.EndEdit();
            row = view.AddNew();
            row["Full Name"] = "Bob";
            row["Email"] = "Bob@example.com";
            row.EndEdit();
            Assert.True(DatabaseHandler.UpdateDatabase(view));
            // A saved new row takes its ID, so it can be changed before the table is chosen again.
            row["Email"] = "bob@example.org";
            row.EndEdit();
            DatabaseHandler.UpdateDatabase(view);

            // The identity seed is 1000, so the sequence is set to 999 and AUTOINCREMENT gives
            // 1000 and then 1001. The cells compare equal to strings.
            Assert.Equal(new[] { new[] { "1000", "Ann", "Ann@example.com" }, new[] { "1001", "Bob", "bob@example.org" } },
                DatabaseHandler.SQLGetInfo(Query.SelectTable("People]")));

            DatabaseHandler.GetTargetTable_FromConnectedDatabase_StoreAsDataSet("People]");
            view = DatabaseHandler.GetTable_DataView();
            view[0]["Email"] = "ann@example.org";
            view[0].EndEdit();
            // After the reload, view[1] is Bob's row.
            view[1].Delete();
            DatabaseHandler.UpdateDatabase(view);

            Assert.Equal(new[] { new[] { "1000", "Ann", "ann@example.org" } },
                DatabaseHandler.SQLGetInfo(Query.SelectTable("People]")));
        }

        [Fact]
        public void SaveChanges_LeavesARefusedNewRowWithoutAnID() {
            ConnectNewDatabase();
            // Raw T-SQL, so that the identity clause and NOT NULL are translated directly.
            DatabaseHandler.RunQuery("Create Table Strict (ID int identity(1000, 1) PRIMARY KEY, Name nvarchar(20) NOT NULL)");
            DatabaseHandler.GetTargetTable_FromConnectedDatabase_StoreAsDataSet("Strict");
            DataTable table = DatabaseHandler.GetTable_DataTable();
            table.Rows.Add(null, "Ann");
            // This row has a null Name, so its INSERT breaks the NOT NULL rule.
            DataRow refused = table.Rows.Add();

            Assert.ThrowsAny<Exception>(() => DatabaseHandler.UpdateDatabase(table));

            // The row saved before the failure keeps its ID of 1000, while the refused row is left
            // without one.
            Assert.Equal(1000, Convert.ToInt32(table.Rows[0]["ID"]));
            Assert.True(refused.IsNull("ID"));
        }

        [Fact]
        public void SQLGetInfo_GivesNullOnAFailingQuery() {
            ConnectNewDatabase();

            // A query on a missing table fails inside SQLGetInfo, which returns null instead of
            // throwing.
            Assert.Null(DatabaseHandler.SQLGetInfo(Query.SelectTable("Missing")));
        }
    }
}
