using System;
using System.Collections.Generic;

namespace Valnebex.Xna.Toolkit.Utilities
{
    /// <summary>
    /// A helper class for reducing the cost of allocating memory to new objects.  Allocating
    /// memory within the game loop generates garbage memory that needs to be cleaned up
    /// periodically by the garbage collector.  On Xbox 360 this process is very expensive.
    /// Using object pools is a technique for eliminating this cost.  After clearing
    /// hundreds, even thousands of garbage objects during game play sometimes with
    /// dramatic framrate drops, you really become to appreciate this code.
    /// </summary>
    /// <typeparam name="T">The struct type of the pooled objects.</typeparam>
    public class StructPool<T> where T : struct
    {
        /// <summary>
        /// A delegate type for methods that want to make more efficient calls
        /// to stored structs.  By passing a delegate into 'DoAction', we can
        /// future proof object pools.  The original code returned the address
        /// to the struct in the object pool, however this is not possible in
        /// abstract C# implementations (such as XNA).  We can get around this
        /// by handling the work at the 'object pool' level.
        /// </summary>
        /// <param name="item">A struct of type T.</param>
        public delegate void Action(ref T item);

        #region Fields

        /// <summary>
        /// Structs are stored inline and addressed by index, since handing out a struct would hand
        /// out a copy.
        /// </summary>
        private T[] pool;
        /// <summary>
        /// Tracks which indices are checked out so item accessors can reject stale indices.
        /// </summary>
        private bool[] active;
        private Queue<int> available;
        /// <summary>
        /// Scratch value that absorbs reads and writes made with the -1 index from an exhausted
        /// Get.
        /// </summary>
        private T dummy;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the total number of items contained within the pool.
        /// </summary>
        public int Capacity
        {
            get { return this.pool.Length; }
        }

        /// <summary>
        /// Gets the total number of items available for use.
        /// </summary>
        public int AvailableCount
        {
            get { return this.available.Count; }
        }

        /// <summary>
        /// Gets the total number of items currently in use.
        /// </summary>
        public int ActiveCount
        {
            // Repeatedly returning an index is refused by CheckActive, so this stays between 0 and
            // Capacity.
            get { return this.pool.Length - this.available.Count; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="StructPool&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The total number of items to make szvailable for use.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// capacity is less than or equal to zero.
        /// </exception>
        public StructPool(int capacity)
        {
            if(capacity <= 0)
            {
                throw new ArgumentOutOfRangeException("Pool must contain at least one item.");
            }

            this.pool = new T[capacity];
            this.active = new bool[capacity];
            this.available = new Queue<int>(capacity);
            // The placeholder starts as default(T); writes to it persist and later -1 reads see
            // them.
            this.dummy = new T();

            for(int i = 0; i < capacity; i++)
            {
                this.pool[i] = new T();
                this.active[i] = false;
                this.available.Enqueue(i);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes all items in the pool available for re-use.
        /// </summary>
        public void Clear()
        {
            // Indices still held by callers are marked inactive, so later use of those indices
            // throws.
            this.available.Clear();
            for (int i = 0; i < this.pool.Length; i++)
            {
                this.active[i] = false;
                this.available.Enqueue(i);
            }
        }

        /// <summary>
        /// Gets an item and removes it from the list of available items.
        /// </summary>
        /// <returns>
        /// The index of an available item or -1 if there are no more available items in
        /// the pool.
        /// </returns>
        public int Get()
        {
            if(this.available.Count == 0)
            {
                // -1 is accepted by the other methods and routes to the placeholder.
                return -1;
            }

            int index = this.available.Dequeue();
            this.active[index] = true;
            return index;
        }

        /// <summary>
        /// Returns the object to the pool.  This object may be returned as
        /// a result of a subsequent call to Get.
        /// </summary>
        /// <param name="index"></param>
        public void Return(int index)
        {
            // Returning the -1 failure index is a no-op, so callers need not check the result of
            // Get.
            if (index < 0)
            {
                return;
            }

            // Throws for an index that is already available, so the same index cannot be queued
            // twice.
            CheckActive(index);
            this.active[index] = false;
            this.available.Enqueue(index);
        }

        /// <summary>
        /// Updates the specified item.  This method is generally faster than
        /// 'DoAction' and should be used where possible.
        /// </summary>
        /// <param name="index">The index of the item to be updated.</param>
        /// <param name="item">An updated struct instance.</param>
        public void SetItem(int index, ref T item)
        {
            // Writes to the -1 index land in the shared placeholder instead of throwing.
            if (index < 0)
            {
                this.dummy = item;
                return;
            }

            CheckActive(index);
            this.pool[index] = item;
        }

        /// <summary>
        /// Retrieves a copy of the item at the given index.
        /// </summary>
        /// <param name="index">The index to the desired item.</param>
        /// <param name="item">The 'out' variable to hold the item.</param>
        public void GetItem(int index, out T item)
        {
            if (index < 0)
            {
                item = this.dummy;
                return;
            }

            CheckActive(index);
            item = this.pool[index];
        }

        /// <summary>
        /// Performs the given delegate which has access to internal memory (that would
        /// otherwise not be accessible via an external call.
        /// </summary>
        /// <param name="index">The index of the item to update.</param>
        /// <param name="action">The delegate that provides references to struct members.</param>
        /// <remarks>
        /// The delegate receives the item by reference and has no return value.
        /// The caller must ensure the given index is valid.
        /// </remarks>
        public void DoAction(int index, Action action)
        {
            if (index < 0)
            {
                action(ref this.dummy);
                return;
            }

            CheckActive(index);
            // Passes the array slot itself by reference, so the delegate edits the stored struct
            // without copying it.
            action(ref pool[index]);
       }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Indices past Capacity are not checked here and fail with the array's
        /// IndexOutOfRangeException.
        /// </summary>
        private void CheckActive(int index)
        {
            if (this.active[index] == false)
            {
                throw new InvalidOperationException("Attempt to action an inactive item.");
            }

        }

        #endregion
    }
}
