using System.Collections.Generic;

namespace DraviTix.Util.JsonModel
{
    /// <summary>
    /// Two list rows are the same order when their order numbers (SEQNO) are equal.
    /// </summary>
    public class OrderListComparer : IEqualityComparer<OrderListData>
    {
        public bool Equals(OrderListData x, OrderListData y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.SEQNO == y.SEQNO;
        }

        public int GetHashCode(OrderListData obj) => obj.SEQNO.GetHashCode();
    }
}
