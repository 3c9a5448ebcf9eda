/*
 * Extends MySearch with an SQLite auto-increment key and a registration timestamp.
 */
using SQLite;
using System;

namespace DraviTix.Model
{
    public class MyHistory : MySearch
    {
        [PrimaryKey, AutoIncrement]
        public int No { get; set; }

        public DateTime RegDate { get; set; }
    }
}
