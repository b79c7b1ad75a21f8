using System;
using System.Collections.Generic;
using System.Reflection;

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
    /// <typeparam name="T">The class type of the pooled objects.</typeparam>
    public class ClassPool<T> where T : class
    {
        /// <summary>
        /// Represents a delegate responsible for instantiating the pooled objects
        /// when they are constructed.
        /// </summary>
        /// <returns>An instance of the pooled object type.</returns>
        public delegate T ObjectCreator();

        #region Fields

        /// <summary>
        /// Every pooled object lives here for the pool's lifetime, so Clear can re-enqueue all of
        /// them without tracking which ones were handed out.
        /// </summary>
        private T[] pool;
        private Queue<T> available;
        /// <summary>
        /// Extra instance handed out by Get when the pool is empty, so callers always receive a
        /// usable object instead of null.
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
            // Counts items not sitting in the queue; Return of an item twice makes AvailableCount
            // exceed Capacity and this value go negative.
            get { return this.pool.Length - this.available.Count; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassPool&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The total number of items to make szvailable for use.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// capacity is less than or equal to zero.
        /// </exception>
        /// <exception cref="Exception">
        /// T does not have a public, parameterless constructor and objectCreator is null.
        /// </exception>
        public ClassPool(int capacity) : this(capacity, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassPool&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="capacity">The total number of items to make szvailable for use.</param>
        /// <param name="objectCreator">
        /// A delegate responsible for instantiating objects inside the pool.  If a public
        /// parameteress constructor iavailable for T, specifying null is also an option.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// capacity is less than or equal to zero.
        /// </exception>
        /// <exception cref="Exception">
        /// T does not have a public, parameterless constructor and objectCreator is null.
        /// </exception>
        public ClassPool(int capacity, ObjectCreator objectCreator)
        {
            // Zero capacity is rejected, so the pool array is never empty.
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException("Pool must contain at least one item.");
            }

            this.pool = new T[capacity];
            this.available = new Queue<T>(capacity);

            // Looked up once and reused for every object; null when T has no public parameterless
            // constructor.
            ConstructorInfo parameterlessConstructor = typeof(T).GetConstructor(Type.EmptyTypes);

            for (int i = 0; i < capacity; i++)
            {
                // All objects, including the placeholder, are created up front so that Get never
                // allocates; capacity 100 creates 101 objects.
                T item = CreateObject(parameterlessConstructor, objectCreator);
                this.pool[i] = item;
                this.available.Enqueue(item);
            }
            
            // Created after the pool loop so a failing creator throws before the placeholder
            // exists; it is never enqueued.
            this.dummy = CreateObject(parameterlessConstructor, objectCreator);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes all items in the pool available for re-use.
        /// </summary>
        public void Clear()
        {
            // Items still held by callers become available again, so they can be handed out twice
            // if the caller keeps using them.
            this.available.Clear();
            for (int i = 0; i < this.pool.Length; i++)
            {
                this.available.Enqueue(this.pool[i]);
            }
        }

        /// <summary>
        /// Gets an item and removes it from the list of available items.
        /// </summary>
        /// <returns>
        /// An available item, or a shared placeholder item if there are no more
        /// available items in the pool.
        /// </returns>
        public T Get()
        {
            // An exhausted pool hands out the same placeholder to every caller, so several callers
            // may share and overwrite it.
            if (this.available.Count == 0)
            {
                return dummy;
            }

            return this.available.Dequeue();
        }

        /// <summary>
        /// Returns the object to the pool.  This object may be returned as
        /// a result of a subsequent call to Get.
        /// </summary>
        /// <param name="item"></param>
        public void Return(T item)
        {
            // The placeholder is dropped here so it never enters the queue; other items are
            // enqueued without any duplicate check.
            if (item != this.dummy)
            {
                this.available.Enqueue(item);
            }
        }

        #endregion

        #region Private Helper Methods

        private T CreateObject(ConstructorInfo ctor, ObjectCreator objectCreator)
        {
            T item = default(T);

            // A supplied creator takes priority over the parameterless constructor.
            if (objectCreator != null)
            {
                item = objectCreator();

                if (item == null)
                {
                    // Null items are refused because Get must never return null.
                    throw new Exception("ObjectCreator delegate cannot return null.");
                }
            }
            else if (ctor != null)
            {
                // Uses only the public parameterless constructor found earlier.
                item = (T)ctor.Invoke(null);
            }
            else
            {
                throw new Exception("ObjectCreator delegate must be specified or T (" +
                    typeof(T).ToString() + ") must implement a parameterless constructor.");
            }

            return item;
        }

        #endregion
    }
}
