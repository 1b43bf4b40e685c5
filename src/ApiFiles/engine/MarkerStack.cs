/*
 * Markers are kept in an ArrayList whose index 0 is the top of the stack. Push inserts at the
 * front and, when the item is a Marker, draws it; Pop and Peek read the front. The ICollection
 * members and the indexer expose the list top first, so enumerating the stack goes from newest to
 * oldest.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;

namespace ElneTra {
    // The dropped markers, the top first; a marker pushed on it is drawn.
    class MarkerStack : ICollection {
        private ArrayList _Markers = new ArrayList();

        public void Push(IMarker marker) {
            _Markers.Insert(0, marker);
            Marker drawn = marker as Marker;
            if(drawn != null)
                drawn.AddAdornment();
        }
        /// <summary>
        /// Add is the same as Push, so an added marker goes on top and is drawn.
        /// </summary>
        public void Add(IMarker marker) {
            Push(marker);
        }
        /// <summary>
        /// Calling this on an empty stack throws from Peek's index 0, so check IsEmpty first.
        /// </summary>
        public IMarker Pop() {
            IMarker marker = Peek();
            _Markers.RemoveAt(0);
            return marker;
        }
        public IMarker Peek() {
            return (IMarker)_Markers[0];
        }
        public bool IsEmpty {
            get { return _Markers.Count == 0; }
        }
        /// <summary>
        /// Remove and Clear only take markers off the list; removing an adornment is left to the
        /// caller.
        /// </summary>
        public void Remove(IMarker marker) {
            _Markers.Remove(marker);
        }
        public bool Contains(IMarker marker) {
            return _Markers.Contains(marker);
        }
        public void Clear() {
            _Markers.Clear();
        }
        public IMarker this[int index] {
            get { return (IMarker)_Markers[index]; }
        }
        public int Count {
            get { return _Markers.Count; }
        }
        public IEnumerator GetEnumerator() {
            return _Markers.GetEnumerator();
        }
        public void CopyTo(Array array, int index) {
            _Markers.CopyTo(array, index);
        }
        public bool IsSynchronized {
            get { return _Markers.IsSynchronized; }
        }
        public object SyncRoot {
            get { return _Markers.SyncRoot; }
        }
    }
}
