namespace MELTAZA.Vienna.OBComLib.Common
{
    /// <summary>
    /// Application wide helpers.
    /// </summary>
    public class MyApplication
    {
        /// <summary>
        /// processes all Windows messages waiting for the calling thread
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
