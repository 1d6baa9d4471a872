namespace MELTAZA.Vienna.OBComLib
{
    /// <summary>
    /// Plain option holder; all defaults leave device filtering off and no trimming applied.
    /// </summary>
    public class DeviceListOptions
    {
        /// <summary>
        /// Only take Devices that follows certain (64 bit) serial number rule
        /// </summary>
        public bool SerialNumOnly = false;
        /// <summary>
        /// only take into account n letters from the left side of the (full) serial number
        /// </summary>
        public int TrimLeft = 0;
        /// <summary>
        /// only take into account n letters from the right side of the (full) serial number
        /// </summary>
        public int TrimRight = 0;
    }
}
