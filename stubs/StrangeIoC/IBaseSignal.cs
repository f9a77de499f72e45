// Stand-in for StrangeIoC's signal interface (strange.extensions.signal.api): what every signal
// offers without its argument types.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
        /// <summary>Dispatches with the arguments given as an array, in the signal's type order.</summary>
        void Dispatch(object[] args);

        /// <summary>The signal's argument types, in order.</summary>
        List<Type> GetTypes();
    }
}
