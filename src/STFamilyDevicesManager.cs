namespace Obvodex.STFamily
{
    /// <summary>
    /// Finds the STFamily devices attached to the system and hands them out by number.
    /// </summary>
    public class STFamilyDevicesManager : ISTFamilyDevicesManager
    {
        /// <summary>
        /// The devices found by the last search, numbered from 0.
        /// </summary>
        private STFamilyDevice[] _devices = null;

        /// <summary>
        /// Constructor for the STFamilyDevicesManager object.
        /// </summary>
        public STFamilyDevicesManager()
        {
        }

        #region [ GetNumberOfSTFamilyDevices ]
        /// <summary>
        /// Searches for the attached devices and counts them.
        /// </summary>
        public int GetNumberOfSTFamilyDevices()
        {
            this._devices = STHID.GetAttachedSTFamilyDevices();
            return this._devices.Length;
        }
        #endregion [ ------------------------------ ]

        #region [ GetSTFamilyDevice ]
        /// <summary>
        /// Hands out device deviceNumber of the last search (searching first if none was made),
        /// or null when there is no such device.
        /// </summary>
        public void GetSTFamilyDevice(int deviceNumber, ref ISTFamilyDevice dev)
        {
            if (this._devices == null)
            {
                this._devices = STHID.GetAttachedSTFamilyDevices();
            }

            if (deviceNumber > -1 && deviceNumber < this._devices.Length)
            {
                dev = this._devices[deviceNumber];
            }
            else
            {
                dev = null;
            }
        }
        #endregion [ ------------------------------ ]
    }
}
