/*
 * Holds one mileage row: a sequence number, a date, a memo, the row's amount and a balance.
 */
using System;

namespace DraviTix.Model
{
    public class MileageModel
    {
        public double OrderSeq { get; set; }  //순번
        public DateTime RegDate { get; set; }  //날짜
        public string Memo { get; set; }  //메모
        public int Amount { get; set; }  //금액
        public int Total { get; set; }  //잔고
    }
}
