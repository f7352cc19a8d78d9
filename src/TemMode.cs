/*
 * Puts the column into TEM operation for a using block, with a parallel probe and a low- or
 * high-magnification objective lens. Dispose restores the mode read at construction. Unlike
 * StemMode, it checks no availability and moves no detectors.
 */
using System;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.SharedObjects;

namespace Rendario.Applications.Common.TestUtils
{
    public class TemMode : IDisposable
    {
        private readonly ColumnMode currentColumnMode;

        public static IDisposable SwitchToLmTemMode()
        {
            return new TemMode(ObjectiveLensMode.Lowmag);
        }

        public static IDisposable SwitchToHmTemMode()
        {
            return new TemMode(ObjectiveLensMode.HighMagnification);
        }

        /// <summary>
        /// Private, so instances come only from the two factory methods, which expose them as
        /// IDisposable.
        /// </summary>
        private TemMode(ObjectiveLensMode objectiveLensMode)
        {
            currentColumnMode = OmpFactory.Instrument.Column.Mode;
            var columnMode = OmpFactory.Instrument.Column.Mode;
            columnMode.ColumnOperatingMode = ColumnOperatingMode.Tem;
            columnMode.ObjectiveLensMode = objectiveLensMode;
            columnMode.ProjectorMode = ProjectorMode.Tem;
            columnMode.ProbeMode = ProbeMode.Parallel;
             
            OmpFactory.Instrument.Column.Mode = columnMode;
        }

        /// <summary>
        /// Writes the saved mode back every time, even if the column mode never changed.
        /// </summary>
        public void Dispose()
        {
            OmpFactory.Instrument.Column.Mode = currentColumnMode;
        }
    }
}
