/*
 * Builds SQL text for the other classes; nothing here runs a query. Table and column names typed
 * by the user pass through QuoteName. New tables get an ID primary key that counts up from 1000.
 */
using System;

namespace Easy_Database {
    class Query {

        /// <summary>
        /// Brackets the name and doubles each closing bracket, so "a]b" becomes "[a]]b]"; null
        /// becomes "[]".
        /// </summary>
        private static string QuoteName(string name) {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        //NEW TABLE FORMAT
            //id column is reserved as the primary key column
        public static string CreateNewTable(string newTableName) {
            string query = string.Format(@"Create Table {0} (ID int identity(1000, 1) PRIMARY KEY)", QuoteName(newTableName));
            return query;
        }

        //NEW TABLE WITH COLUMNS
        public static string CreateNewTable_WithColumns(string newTableName, string columns) {
            // For "Name, Email" this gives "[Name] nvarchar(20), [Email] nvarchar(20)" after the
            // ID column. An empty text still yields one column named "[]".
            string[] columnNames = columns.Split(',');

            string query = string.Format(@"Create Table {0} (ID int identity(1000, 1) PRIMARY KEY, ", QuoteName(newTableName));

            for( int i = 0; i <  columnNames.Length; i++) {
                query += QuoteName(columnNames[i].Trim()) + " nvarchar(20)";
                // The separator is skipped after the last column so the list ends cleanly before
                // ")".
                if (i != columnNames.Length - 1) query += ", ";
            }

            query += ")";

            return query;
        }

        public static string CreateExampleTable() {
            string query = @"Create Table ExampleTable (ID int identity(1000, 1) PRIMARY KEY, Name nvarchar(20), Email nvarchar(20), Phone nvarchar(20))";
            return query;
        }

        public static string DropTable(string tableName) {
            string query = string.Format(@"Drop Table {0}", QuoteName(tableName));
            return query;
        }

        public static string TableNameList() {
            // One row per table, with its name in the only column.
            string query = @"select TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
            return query;
        }

        public static string SelectTable(string tableName) {
            string query = string.Format(@"Select * From {0}", QuoteName(tableName));
            return query;
        }

        public static string InsertEmptyRow(string tableName) {
            string query = string.Format(@"INSERT INTO {0} VALUES (0)", QuoteName(tableName));
            return query;
        }





    }
}
