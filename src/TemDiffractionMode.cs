using System;
using Rendario.Applications.Common.Omp.Interface;

namespace Rendario.Applications.Common.TestUtils
{
    /// <summary>
    /// Puts the instrument in TEM diffraction and restores the instrument and projection modes on
    /// dispose.
    /// </summary>
    public class TemDiffractionMode : IDisposable
    {
        private readonly InstrumentMode currentInstrumentMode;
        private readonly ProjectionMode currentProjectionMode;

        public TemDiffractionMode()
        {
            currentInstrumentMode = OmpFactory.Instrument.Mode;
            // The instrument mode is set first so the projection mode is changed in TEM.
            if (currentInstrumentMode != InstrumentMode.Tem)
            {
                OmpFactory.Instrument.Mode = InstrumentMode.Tem;
            }

            currentProjectionMode = OmpFactory.Instrument.Column.Optics.Projection.Mode;
            if (currentProjectionMode != ProjectionMode.Diffraction)
            {
                OmpFactory.Instrument.Column.Optics.Projection.Mode = ProjectionMode.Diffraction;
            }
        }

        public void Dispose()
        {
            // Each value is written back only when it differs from the saved one; the projection
            // mode first, so it is restored while the instrument is still in TEM.
            if (OmpFactory.Instrument.Column.Optics.Projection.Mode != currentProjectionMode)
            {
                OmpFactory.Instrument.Column.Optics.Projection.Mode = currentProjectionMode;
            }

            if (OmpFactory.Instrument.Mode != currentInstrumentMode)
            {
                OmpFactory.Instrument.Mode = currentInstrumentMode;
            }
        }
    }
}
