using System;
using System.Runtime.InteropServices;
using Daltemex.Media.DirectShow.Internal;

namespace Daltemex.Media.DirectShow
{
    // this is the filter that is normally supplied by capture card driver manufactures - wdm:WDM Analog Crossbar
    // 
    // note that the crossbar filter will not list any pins until it is associated with the capture and video filters in the DirectShow graph and the graph is connected
    // this means that it is not possible to manually route the crossbar filter before the graph is constructed - 
    // this is because the crossbar filter will itself create and remove pins as it is connected

    public class CrossbarFilter : Filter
    {

        /// <summary>
        /// Re-reads InternalFilter on each access, so a cast that fails after the underlying COM
        /// object changed is retried once against a refreshed filter.
        /// </summary>
        internal IAMCrossbar InternalCrossbar
        {
            get
            {
                IAMCrossbar crossbar = null;

                try
                {
                    crossbar = (IAMCrossbar)InternalFilter;
                }
                catch (Exception ex)
                {
                    // Only a failed cast or a released COM object triggers the refresh; any other
                    // failure propagates unchanged, and a second failure after refresh is not
                    // caught.
                    if (ex is InvalidCastException || ex is InvalidComObjectException)
                    {
                        RefreshInternalBaseFilter();
                        crossbar = (IAMCrossbar)InternalFilter;
                    }
                    else
                    {
                        throw;
                    }
                }

                return crossbar;
            }
        }

        internal CrossbarFilter(IBaseFilter filter, string name)
            : this(filter, name, null)
        {
        }

        internal CrossbarFilter(IBaseFilter filter, string name, EnumMatchingFiltersDelegate filterMatchPredicate)
            : base(filter, name, filterMatchPredicate)
        {
            //sanity check
            try
            {
                // Casting up front makes a non-crossbar filter fail at construction instead of on
                // first use of InternalCrossbar.
                var c = (IAMCrossbar)filter;
            }
            catch (InvalidCastException ex)
            {
                throw new ArgumentException("Filter is not a crossbar.", "filter", ex);
            }
        }



        // returns the type for the input pin at the specified index
        // and the output pin to which it can be connected
        public PhysicalConnectorType GetInputCrossbarPinInfo(int index, out int relatedPin)
        {
            PhysicalConnectorType connectorType;

            var hr = InternalCrossbar.get_CrossbarPinInfo(true, index, out relatedPin, out connectorType);

            if (hr == 0)
            {
                return connectorType;
            }

            // On any non-zero HRESULT the out value is forced to -1 and the type to Unknown, so
            // callers cannot tell a failed query from an unknown connector.
            relatedPin = -1;
            return PhysicalConnectorType.Unknown;
        }


        // returns the type for the output pin at the specified index
        // and the input pin to which it can be connected
        public PhysicalConnectorType GetOutputCrossbarPinInfo(int index, out int relatedPin)
        {
            PhysicalConnectorType connectorType;

            var hr = InternalCrossbar.get_CrossbarPinInfo(false, index, out relatedPin, out connectorType);

            if (hr == 0)
            {
                return connectorType;
            }

            relatedPin = -1;
            return PhysicalConnectorType.Unknown;
        }

        // find out which input has been routed to the specified output
        // returns null if there is no input connected
        public Pin IsRoutedTo(Pin outputPin)
        {
            int pinIndexRelated;

            // Pin positions in OutputPins and InputPins are used as crossbar pin indexes, so both
            // lists must keep the crossbar's own ordering.
            var index = OutputPins.IndexOf(outputPin);

            if (index == -1)
            {
                throw new ArgumentException("outputPin is not associated with this filter.");
            }


            // The HRESULT is not checked; a related index of -1 means nothing is routed and maps
            // to null.
            InternalCrossbar.get_IsRoutedTo(index, out pinIndexRelated);

            return pinIndexRelated == -1 ? null : InputPins[pinIndexRelated];
        }


        public bool CanRoute(Pin outputPin, Pin inputPin)
        {
            var inputIndex = InputPins.IndexOf(inputPin);
            var outputIndex = OutputPins.IndexOf(outputPin);

            if (inputIndex == -1)
            {
                throw new ArgumentException("inputPin is not associated with this filter.");
            }
            if (outputIndex == -1)
            {
                throw new ArgumentException("outputPin is not associated with this filter.");
            }

            return CanRoute(outputIndex, inputIndex);
        }


        public bool CanRoute(int outputPin, int inputPin)
        {
            // Only S_OK counts as routable; any other HRESULT, including S_FALSE, gives false.
            return InternalCrossbar.CanRoute(outputPin, inputPin) == 0;
        }


        // route the specified input and output - specify pins by pin index
        public void Route(int outputPin, int inputPin)
        {
            // A failure HRESULT from the crossbar is raised as a DirectShowException.
            int hr = InternalCrossbar.Route(outputPin, inputPin);
            if (hr < 0)
                throw DirectShowException.FromHResult(hr);
        }


        /// <summary>
        /// Both pins are looked up before routing, so an unmatched type throws before the crossbar
        /// is touched.
        /// </summary>
        public void Route(PhysicalConnectorType outputType, PhysicalConnectorType inputType)
        {
            var outputPin = GetOutputPin(outputType);

            if (outputPin == -1)
            {
                throw new ApplicationException("Unable to find a the corresponding output pin that matches the specified connection type.");
            }

            var inputPin = GetInputPin(inputType);

            if (inputPin == -1)
            {
                throw new ApplicationException("Unable to find a the corresponding input pin that matches the specified connection type.");
            }

            // As in the index overload, a failure HRESULT is raised once both pins are found.
            int hr = InternalCrossbar.Route(outputPin, inputPin);
            if (hr < 0)
                throw DirectShowException.FromHResult(hr);
        }



        /// <summary>
        /// Both lookups always run; routing happens only when both types match, and only S_OK
        /// returns true.
        /// </summary>
        public bool TryRoute(PhysicalConnectorType outputType, PhysicalConnectorType inputType)
        {
            var outputPin = GetOutputPin(outputType);
            var inputPin = GetInputPin(inputType);

            return outputPin != -1 && inputPin != -1 && InternalCrossbar.Route(outputPin, inputPin) == 0;
        }

        /// <summary>
        /// Returns the first output whose type matches, so with duplicate connector types later
        /// pins are never chosen; -1 means no match.
        /// </summary>
        private int GetOutputPin(PhysicalConnectorType outputType)
        {
            for (var i = 0; i < OutputPins.Count; i++)
            {
                int relatedPin;

                // A pin whose info query fails reports Unknown, so asking for Unknown can select a
                // pin that merely failed.
                if (GetOutputCrossbarPinInfo(i, out relatedPin) == outputType)
                {
                    return i;
                }
            }
            return -1;
        }

        private int GetInputPin(PhysicalConnectorType inputType)
        {
            for (var i = 0; i < InputPins.Count; i++)
            {
                int relatedPin;

                if (GetInputCrossbarPinInfo(i, out relatedPin) == inputType)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
