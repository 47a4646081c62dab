/*
 * Pairs the report container ID and scan ID returned when CAtcControlWrapper starts a channel or
 * program scan. The scan ID is the text that CancelChannelScan and CancelProgramScan take. Both
 * values can be replaced through the setters, and disposing frees nothing.
 */
using System;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxScanInfo
    public sealed class BMxScanInfo : IDisposable
    {
        internal String reportContainerId;
        internal String scanId;

        /// <summary>
        /// Stores the texts as given, null included; nothing checks them.
        /// </summary>
        public BMxScanInfo(String reportContainerID, String scanID)
        {
            reportContainerId = reportContainerID;
            scanId = scanID;
        }
        /// <summary>
        ///  ReportContainerID
        /// </summary>
        public String ReportContainerID
        {
            get { return reportContainerId; }
            set { reportContainerId = value; }
        }

        /// <summary>
        /// 走査ID
        /// </summary>
        public String ScanID
        {
            get { return this.scanId; }
            set { this.scanId = value; }
        }
        #region IDisposable メンバ

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


    }
    #endregion

}
