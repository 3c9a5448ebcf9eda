/*
 * Extends MyCustomer with an SQLite auto-increment key, a UI sort index and an owning master code.
 */
using SQLite;

namespace DraviTix.Model
{
    public class MyBookmark : MyCustomer
    {
        [PrimaryKey, AutoIncrement]
        public int No { get; set; }              //검색인덱스
        public int Position { get; set; }        //UI정렬index
        public string MasterCode { get; set; }   //즐겨찾기 기준(회원사코드)
    }
}
