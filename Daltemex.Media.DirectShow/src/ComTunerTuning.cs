namespace Daltemex.Media.DirectShow
{
	using System;
	using System.Runtime.InteropServices;
	using Daltemex.Media.DirectShow.Internal;

	public class Locator : IDisposable, IEquatable<Locator>
    {
        private ModulationType _Modulation;
        public ModulationType Modulation
        {
            // Returns the value cached at construction or by the last set; the native locator is
            // not queried again.
            get { return _Modulation; }
            set
            {
                _Modulation = value;
                int hr = this.InternalLocator.put_Modulation(value);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
            }
        }

        #region constructors
        /// <summary>
        /// The wrapper takes over this interface and releases it on Dispose.
        /// </summary>
        internal Locator(ILocator locator)
        {
            this.InternalLocator = locator;

            // Modulation is read once here, and any failing HRESULT aborts construction.
            int hr = this.InternalLocator.get_Modulation(out _Modulation);
            if (hr != 0)
                throw DirectShowException.FromHResult(hr);
        }
        #endregion

        #region properties
		internal ILocator InternalLocator { get; private set; }
        #endregion

        #region destructor, IDispose
        /// <summary>
        /// Finalizes the <see cref="Locator"/> instance and cleans up the unmanaged resources.
        /// </summary>
        ~Locator()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the unmanaged resources and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose() calls Dispose(true)
        /// </summary>
        /// <param name="disposing">If true the method is called by user code else by the runtime.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Shared by Dispose and the finalizer; clearing the field afterwards makes repeated
            // calls do nothing.
            if (InternalLocator != null)
                Marshal.ReleaseComObject(InternalLocator);
            this.InternalLocator = null;
        }
        #endregion

        #region IEquatable implementation
        public virtual bool Equals(Locator other)
        {
            // Two locators are equal when their cached modulations match; no other locator setting
            // is compared.
            return other != null && (this._Modulation == other._Modulation);
        }
        #endregion
    }

    public class TuneRequest : IDisposable, IEquatable<TuneRequest>
    {
        /// <summary>
        /// The request only references its tuning space; disposing the request never releases it.
        /// </summary>
        public TuningSpace TuningSpace { get; private set; }
        #region constructors
        internal TuneRequest(TuningSpace tuningSpace, ITuneRequest tuneRequest)
        {
            this.TuningSpace = tuningSpace;
            this.InternalTuneRequest = tuneRequest;
        }
        #endregion

        #region properties
        public Locator Locator
        {
            get
            {
                ILocator locator;
                // Every read wraps a fresh Locator around the returned interface, so the caller
                // owns it and should dispose it to release that reference.
                int hr = this.InternalTuneRequest.get_Locator(out locator);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
                // Virtual so that derived requests can hand back their own Locator subtype.
                return GetLocator(locator);
            }
            set
            {
                // The passed Locator keeps ownership of its interface; a null value throws before
                // any native call.
                int hr = this.InternalTuneRequest.put_Locator(value.InternalLocator);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
            }
        }

        /// <summary>
		/// this property holds our ITuneRequest tuning interface
		/// </summary>
		internal ITuneRequest InternalTuneRequest { get; private set; }
        #endregion

        #region destructor, IDispose
        /// <summary>
        /// Finalizes the <see cref="TuneRequest"/> instance and cleans up the unmanaged resources.
        /// </summary>
        ~TuneRequest()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the unmanaged resources and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal virtual Locator GetLocator(ILocator locator)
        {
            return new Locator(locator);
        }

        /// <summary>
        /// Dispose() calls Dispose(true)
        /// </summary>
        /// <param name="disposing">If true the method is called by user code else by the runtime.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Shared by Dispose and the finalizer; clearing the field afterwards makes repeated
            // calls do nothing.
            if (InternalTuneRequest != null)
                Marshal.ReleaseComObject(InternalTuneRequest);
            this.InternalTuneRequest = null;
        }
        #endregion

        public TuneRequest Clone()
        {
            ITuneRequest tuneReq;
            this.InternalTuneRequest.Clone(out tuneReq);
            // Built through the owning tuning space, so the clone shares it and gets the same
            // derived request type.
            return this.TuningSpace.GetTuneRequest(tuneReq);
        }

        #region IEquatable implemenation
        public virtual bool Equals(TuneRequest other)
        {
            // Equality is decided only by the modulation of the two locators.
            return other != null && this.Locator.Equals(other.Locator);
        }
        #endregion
    }

    /// <summary>
	/// Class which holds all network settings specific for your device
	/// </summary>
	public class TuningSpace : IDisposable
	{
        #region variables
        private string _UniqueName;
        private static int cnts;
        private int cnt;
        #endregion

        #region properties
        /// <summary>
		/// Property to get/set our ITuningSpace interface
		/// </summary>
		internal ITuningSpace InternalTuningSpace { get; private set; }

        public string UniqueName
        {
            // Returns the name cached at construction or by the last set, whereas FriendlyName is
            // fetched from the native object on every read.
            get { return _UniqueName; }
            set
            {
                _UniqueName = value;
                int hr = this.InternalTuningSpace.put_UniqueName(value);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
            }
        }

        public string FriendlyName
        {
            get
            {
                string name;
                int hr = this.InternalTuningSpace.get_FriendlyName(out name);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
                return name;
            }
            set
            {
                int hr = this.InternalTuningSpace.put_FriendlyName(value);
                if (hr != 0)
                    throw DirectShowException.FromHResult(hr);
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TuningSpace"/> class.
        /// </summary>
        /// <param name="tuningSpace">The Tuning Space to use to tune.</param>
        internal TuningSpace(ITuningSpace tuningSpace)
        {
            // The wrapper takes over this interface and releases it on Dispose.
            this.InternalTuningSpace = tuningSpace;

            // The unique name is read once here, and any failing HRESULT aborts construction.
            int hr = this.InternalTuningSpace.get_UniqueName(out _UniqueName);
            if (hr != 0)
                throw DirectShowException.FromHResult(hr);
        }
        #endregion

        #region Create methods
        /// <summary>
        /// Creates the tune request.
        /// </summary>
        public TuneRequest CreateTuneRequest()
        {
            ITuneRequest tuneReq;
            this.InternalTuningSpace.CreateTuneRequest(out tuneReq);
            // Virtual factory, so a derived tuning space can return its own TuneRequest subtype.
            return this.GetTuneRequest(tuneReq);
        }

        internal virtual TuneRequest GetTuneRequest(ITuneRequest tuneRequest)
        {
            return new TuneRequest(this, tuneRequest);
        }
        #endregion

        #region clone method

        /// <summary>
        /// Clones the TuningSpace
        /// </summary>
        /// <returns>clone of TuningSpace</returns>
        public TuningSpace Clone()
        {
            ITuningSpace tuningSpace;
            int hr = this.InternalTuningSpace.Clone(out tuningSpace);
            if (hr != 0)
                throw DirectShowException.FromHResult(hr);
            // Virtual factory, so a derived tuning space can return a clone of its own type.
            return this.GetTuningSpace(tuningSpace);
        }
        #endregion

        internal virtual TuningSpace GetTuningSpace(ITuningSpace tuningSpace)
        {
            return new TuningSpace(tuningSpace);
        }

        #region destructor & IDisposable members

        /// <summary>
		/// Finalizes the <see cref="TuningSpace"/> instance and cleans up the unmanaged resources.
		/// </summary>
		~TuningSpace()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases the unmanaged resources and suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose() calls Dispose(true)
		/// </summary>
		/// <param name="disposing">If true the method is called by user code else by the runtime.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Shared by Dispose and the finalizer; clearing the field afterwards makes repeated
			// calls do nothing.
			if (InternalTuningSpace != null)
				Marshal.ReleaseComObject(InternalTuningSpace);
			this.InternalTuningSpace = null;
		}
		#endregion
    }
}
