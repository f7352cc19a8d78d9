/*
 * Switches the column to STEM operation for a using block, with a convergent probe and either a
 * low- or high-magnification objective lens. Dispose restores the column mode saved before the
 * switch. NUnit's Assume marks the test inconclusive before anything changes if STEM is
 * unavailable. In the low-magnification case, retractable EDX detectors are retracted first and
 * are not reinserted on dispose.
 */
using System;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.SharedObjects;
using NUnit.Framework;

namespace Rendario.Applications.Common.TestUtils
{
    public class StemMode : IDisposable
    {
        /// <summary>
        /// Column mode captured before the switch; Dispose writes it back unconditionally.
        /// </summary>
        private readonly ColumnMode currentColumnMode;

        public static IDisposable SwitchToLmStemMode()
        {
            return new StemMode(ObjectiveLensMode.Lowmag);
        }

        public static IDisposable SwitchToHmStemMode()
        {
            return new StemMode(ObjectiveLensMode.HighMagnification);
        }

        public void Dispose()
        {
            OmpFactory.Instrument.Column.Mode = currentColumnMode;
        }

        private StemMode(ObjectiveLensMode objectiveLensMode)
        {
            Assume.That(OmpFactory.Instrument.Configuration.StemAvailable, "STEM is not available on this system.");
            
            currentColumnMode = OmpFactory.Instrument.Column.Mode;

            if (objectiveLensMode == ObjectiveLensMode.Lowmag && OmpFactory.Instrument.Configuration.StemAvailable)
            {
                RetractEdsDetectors();
            }

            // The current mode is read again, its four sub-modes are overwritten, and the result
            // is assigned back in a single write.
            var columnMode = OmpFactory.Instrument.Column.Mode;
            columnMode.ColumnOperatingMode = ColumnOperatingMode.Stem;
            columnMode.ObjectiveLensMode = objectiveLensMode;
            columnMode.ProjectorMode = ProjectorMode.Stem;
            columnMode.ProbeMode = ProbeMode.Convergent;

            OmpFactory.Instrument.Column.Mode = columnMode;
        }

        private static void RetractEdsDetectors()
        {
            foreach (var edxDetector in OmpFactory.Instrument.Detectors.EdxDetectors)
            {
                // Only retractable detectors that are not already retracted are moved; all others
                // are skipped.
                if (edxDetector.IsRetractable && edxDetector.InsertionState != DetectorInsertionState.Retracted)
                {
                    edxDetector.Retract();
                }
            }
        }
    }
}
