namespace Daltemex
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// This class provides a simple recycling mechanism, in which objects built using an externally-provided
	/// IFactory are initially pushed onto the Recycler.  The Recycler then returns those objects one-by-one
	/// when Pop() is called.  Pop() will create a new object if the Recycler does not have one available that
	/// is not already in-use.  When an externally-built object is finished with, it must be pushed back onto
	/// the Recycler.  At this point, the Recycler will use the Reset() method of the externally-provided
	/// IFactory to re-initialize the object so that it is ready-for-use again in the future.  This allows
	/// the developer to implement the Reset() method to best suit the intended purpose without having to
	/// restrict the natural alteration or use of the object by providing a simple interface to the base
	/// object.  Any clients of this class should not expect the base object to be manipulated in any way by
	/// the Recycler.  It is simply a storage container for external objects that allows the object to be tagged
	/// as being in-use or not.  This informs the Recycler how to manage the number of objects that are
	/// actively being used.
	/// </summary>
	/// <typeparam name="T">The type of the object to store.</typeparam>
	public class Recycler<T> : IRecycler<T>, IEnumerable<T>
	{
		/// <summary>
		/// This class provides the ability to tag an arbitrary base object as in-use or not.  It also provides
		/// access to the object itself.
		/// </summary>
		private class RecycleContainer<T1>
		{
			/// <summary>
			/// The actual value from the Factory.
			/// </summary>
			public T1 Data;
			/// <summary>
			/// Whether or not Data is actively being used by some external client.
			/// </summary>
			public bool Used;
		}

		/// <summary>
		/// The default capacity for the internal storage List
		/// </summary>
		private const Int32 DefaultCapacity = 2;
		/// <summary>
		/// The physical list that contains all of the recylable containers.
		/// </summary>
		private List<RecycleContainer<T>> _Containers;
		/// <summary>
		/// The factory object that will create objects on request and handle resetting
		/// the objects once they are freed.
		/// </summary>
		private IFactory<T> _Factory;

		/// <summary>
		/// Creates a new instance of Recycler using the supplied IFactory to produce and manage the recyclable objects.
		/// </summary>
		/// <param name="objectFactory">The object producer to use.</param>
		public Recycler(IFactory<T> objectFactory)
		{
			// Every object the recycler hands out comes from this factory, so it cannot be null.
			if (objectFactory == null)
				throw new ArgumentNullException("objectFactory");

			_Containers = new List<RecycleContainer<T>>(DefaultCapacity);
			_Factory = objectFactory;
		}

		/// <summary>
		/// Gets an object not already in-use if available, or it creates one if not.
		/// </summary>
		/// <returns>The recyclable object under management.</returns>
		public T Pop()
		{
			T data;

			// Reuse takes the first free container in list order; the list only grows and is never
			// shrunk.
			foreach (var container in _Containers)
			{
				if (!container.Used)
				{
					container.Used = true;

					data = container.Data;

					return data;
				}
			}

			// All containers are in use, so a new object is made and kept for later reuse.
			data = _Factory.Create();

			var newContainer = new RecycleContainer<T> { Data = data, Used = true };

			_Containers.Add(newContainer);

			return data;
		}

		/// <summary>
		/// "Returns" an object, re-initializes it through Factory.Reset() and tags it as
		/// available for use again.
		/// </summary>
		/// <param name="data">The object to return for re-initialization per Factory.Reset().</param>
		public void Push(T data)
		{
			// Matching uses Equals, so every in-use entry equal to data is reset and freed, not
			// just one; an object not from this recycler is ignored.
			foreach (var container in _Containers)
			{
				if (container.Used)
				{
					// The null branch allows pooling null values without calling Equals on null.
					if (ReferenceEquals(data, null) && ReferenceEquals(container.Data, null) ||
						(!ReferenceEquals(data, null) && data.Equals(container.Data)))
					{
						_Factory.Reset(container.Data);
						container.Used = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns an enumerator for this object.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			// Enumerates every pooled object, whether in use or free.
			return _Containers.Select(c => c.Data).GetEnumerator() as IEnumerator<T>;
		}

		/// <summary>
		/// Returns an enumerator for this object.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
