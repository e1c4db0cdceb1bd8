/*
 * Paired extension of a cover shown as a native shade; it takes the cover's commands.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedShade : CPLLCSDKPairedCover
    {
        /// <summary>
        /// The platform passes true as the fourth argument and the cover's hasPosition as the
        /// fifth; neither is used, since the cover itself decides what a position does.
        /// </summary>
        public CPLLCSDKPairedShade(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing, bool fourth, bool hasPosition) : base(owner, device, testing)
        {
            this.UxCategory = DeviceUxCategory.Shade;
        }
    }
}
