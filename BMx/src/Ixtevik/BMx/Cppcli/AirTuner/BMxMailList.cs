/*
 * Wraps a native array of mail records as a list of BMxMailInfo, with one entry per record in
 * array order.
 */
using System.Collections.Generic;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    public sealed class BMxMailList
    {
        private List<BMxMailInfo> mList;

        /// <summary>
        /// Copies count native message records into the list.
        /// </summary>
        internal unsafe BMxMailList(NativeMailRecord* records, int count)
        {
            this.mList = new List<BMxMailInfo>();
            // records + i steps by whole records, and a count of zero or less gives an empty list.
            for (int i = 0; i < count; i++)
            {
                this.mList.Add(new BMxMailInfo(records + i));
            }
        }

        public List<BMxMailInfo> Mails
        {
            get
            {
                return this.mList;
            }
        }
    }
}
