using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// A class to allow the easy creation of snapshots of a given data.
    /// Clients of this class are not responsible for the management of the snapshots created.
    /// </summary>
    /// <typeparam name="Data">Any class to create the snapshots from</typeparam>
    public class SnapshotCreator<Data> where Data : class, ICloneable
    {
        #region Properties
        /// <summary>
        /// The original behind the creator
        /// </summary>
        public Data original { get; private set; }

        /// <summary>
        /// The list of snapshots created by this class so far
        /// </summary>
        public List<Data> snapshots { get; private set; }

        /// <summary>
        /// Keeps a reference to data, not a copy, so later changes to it show up in later
        /// snapshots.
        /// </summary>
        public SnapshotCreator(Data data)
        {
            original = data;
            snapshots = new List<Data>();
        }

        public Data TakeSnapshot()
        {
            // How deep the copy is depends on Data's Clone. If Clone returns another type, null is
            // stored and returned. Every snapshot stays in the list.
            Data newDataInstance = original.Clone() as Data;
            snapshots.Add(newDataInstance);

            return newDataInstance;
        }
        #endregion
    }
}
