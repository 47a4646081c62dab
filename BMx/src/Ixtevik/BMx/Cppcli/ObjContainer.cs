/*
 * Pairs a list of CdsObject with a list of CdsContainer; readonly fixes the list references but
 * not their contents.
 */
using System.Collections.Generic;

namespace Ixtevik.BMx.Cppcli
{
    public sealed class ObjContainer
    {
        public readonly List<Ixtevik.BMx.Data.CdsObject> foundObjects = new List<Ixtevik.BMx.Data.CdsObject>();
        public readonly List<Ixtevik.BMx.Data.CdsContainer> foundContainers = new List<Ixtevik.BMx.Data.CdsContainer>();
    }
}
