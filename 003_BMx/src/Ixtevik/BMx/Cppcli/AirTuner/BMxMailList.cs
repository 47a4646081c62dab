using System.Collections.Generic;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    public sealed class BMxMailList
    {
        private List<BMxMailInfo> mList;

        /// <summary>
        /// Returns the internal list itself, so callers' changes show in this object.
        /// </summary>
        public List<BMxMailInfo> Mails
        {
            get
            {
                return this.mList;
            }
        }
    }
}
