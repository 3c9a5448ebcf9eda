/*
 * Holds one asynchronous SQLite connection to DraviTix.db in the local application data folder,
 * created lazily on first use.
 */
using System;
using System.IO;
using SQLite;
using Environment = System.Environment;

namespace DraviTix.Util
{
    public class SqliteService
    {
        private SQLiteAsyncConnection connAsync;

        public SQLiteAsyncConnection DatabaseAsync
        {
            get
            {
                // Built on the first read and reused afterwards; true tells sqlite-net to store
                // DateTime values as ticks.
                if (connAsync == null)
                {
                    string sMyDocument = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string dbPath = Path.Combine(sMyDocument, "DraviTix.db");

                    connAsync = new SQLiteAsyncConnection(dbPath, true);
                }
                return connAsync;
            }
        }
    }
}
