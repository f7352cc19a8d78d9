/*
 * Opens the vacuum column valves for the duration of a using block if they start closed, and
 * closes them again on dispose. Valves that were already open are left untouched in both steps.
 */
using System;
using Rendario.Applications.Common.Omp.Interface;

namespace Rendario.Applications.Common.TestUtils
{
    public class OpenColumnValves : IDisposable
    {
        private readonly ValveState originalValveState;

        public OpenColumnValves()
        {
            originalValveState = OmpFactory.Instrument.Vacuum.ColumnValvesState;
            if (originalValveState == ValveState.Closed)
            {
                OmpFactory.Instrument.Vacuum.OpenColumnValves();
            }
        }

        public void Dispose()
        {
            if (originalValveState == ValveState.Closed)
            {
                OmpFactory.Instrument.Vacuum.CloseColumnValves();
            }
        }
    }
}
