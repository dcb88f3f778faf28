/*
 * Event arguments carrying one minimum-disk integer, set by the constructor and writable
 * afterwards.
 */
using System;

namespace Daltemex.SystemManager
{
    public class SystemManagerConfigurationEvents : EventArgs
    {
        public int MinDisk { set; get; }

        public SystemManagerConfigurationEvents(int mindisk)
        {
            MinDisk = mindisk;
        }
	}
}
