// Stand-in for the network stack's UnicastIPAddressInformation: Mono's PrefixLength throws
// NotImplementedException on Linux, so a caller that starts device finding passes this one.
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Stubs
{
    public sealed class UnicastAddress : UnicastIPAddressInformation
    {
        private readonly IPAddress address;
        private readonly int prefixLength;

        public UnicastAddress(IPAddress address, int prefixLength)
        {
            this.address = address;
            this.prefixLength = prefixLength;
        }

        public override IPAddress Address { get { return this.address; } }
        public override int PrefixLength { get { return this.prefixLength; } }
        // Nothing in the project reads the rest of the address information.
        public override IPAddress IPv4Mask { get { throw new NotSupportedException(); } }
        public override bool IsDnsEligible { get { throw new NotSupportedException(); } }
        public override bool IsTransient { get { throw new NotSupportedException(); } }
        public override long AddressPreferredLifetime { get { throw new NotSupportedException(); } }
        public override long AddressValidLifetime { get { throw new NotSupportedException(); } }
        public override long DhcpLeaseLifetime { get { throw new NotSupportedException(); } }
        public override DuplicateAddressDetectionState DuplicateAddressDetectionState { get { throw new NotSupportedException(); } }
        public override PrefixOrigin PrefixOrigin { get { throw new NotSupportedException(); } }
        public override SuffixOrigin SuffixOrigin { get { throw new NotSupportedException(); } }
    }
}
