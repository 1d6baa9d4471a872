/*
 * Counts protocol errors: OnError fits the EventHandler signature, adds one to a running total and
 * passes the new total to Error subscribers through ProtocolErrorEventArgs.
 */
namespace MELTAZA.Vienna.OBComLib
{
    public class ProtocolErrorStat
    {
        int totalCnt = 0;
        public int TotalCnt
        {
            get { return totalCnt; }
            set { totalCnt = value; }
        }
        public event ProtocolErrorEventHandler Error;
        public void OnError(object sender, System.EventArgs ev)
        {
            // Incremented before raising, so the first error reports 1; setting TotalCnt to 0
            // restarts the count.
            totalCnt++;
            if (Error != null)
            {
                Error(this, new ProtocolErrorEventArgs(totalCnt));
            }
        }
    }

    public delegate void ProtocolErrorEventHandler(object sender, ProtocolErrorEventArgs e);

    public class ProtocolErrorEventArgs : System.EventArgs
    {
        private int totalCnt;

        public ProtocolErrorEventArgs(int totalCnt)
        {
            this.totalCnt = totalCnt;
        }
        public int TotalCnt
        {
            get { return totalCnt; }
        }
    }
}
