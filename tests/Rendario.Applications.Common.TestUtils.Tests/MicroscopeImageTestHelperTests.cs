/*
 * Pins the fixed content of the test data that MicroscopeImageTestHelper builds. The first test
 * reads the metadata group by group, from core and instrument through camera, detectors, gun,
 * optics and energy filter to sample, stage and vacuum, with each field checked against a literal,
 * and requires two calls to give distinct objects. The second test builds an image around that
 * metadata. It checks the image's size, that every pixel holds 100, that each image owns its
 * metadata object, and that its spatial scale is one micrometre per pixel in metres with a zero
 * offset.
 */
using System;
using System.Drawing;
using NUnit.Framework;
using Rendario.Applications.Common.Types;
using Rendario.Common.Metadata;
using Rendario.Common.Types;
using Rendario.SharedObjects;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class MicroscopeImageTestHelperTests
    {
        [Test]
        public void CreateMicroscopeData_EveryCall_GivesNewDataWithEveryFieldSet()
        {
            // Two calls are made so the test can require separate objects and compare fields
            // between the two results; the acquisition time is only required to be equal in both,
            // not to match a literal.
            var data = MicroscopeImageTestHelper.CreateMicroscopeData();
            var other = MicroscopeImageTestHelper.CreateMicroscopeData();

            Assert.AreNotSame(data, other);
            Assert.AreEqual(Guid.Empty, data.Core.Guid);
            Assert.AreEqual("test", data.Core.ApplicationSoftware);
            Assert.AreEqual("1.2.3.4", data.Core.ApplicationSoftwareVersion);
            Assert.AreEqual("TIA", data.Instrument.AcquisitionSoftware);
            Assert.AreEqual("0.1", data.Instrument.AcquisitionSoftwareVersion);
            Assert.AreEqual("Test", data.Instrument.InstrumentID);
            Assert.AreEqual("Titan", data.Instrument.InstrumentModel);
            Assert.AreEqual("testhost01", data.Instrument.ComputerName);
            Assert.AreEqual(other.Acquisition.AcquisitionDateTime, data.Acquisition.AcquisitionDateTime);

            var camera = data.Acquisition.Camera;
            // Point, Rectangle and Size from System.Drawing are value types, so AreEqual compares
            // their coordinates, not their references.
            Assert.AreEqual(new Point(2, 2), camera.Binning);
            Assert.AreEqual(CameraLocation.Bottom, camera.CameraLocation);
            Assert.AreEqual(new Rectangle(0, 0, 1024, 1024), camera.ReadoutArea);
            Assert.AreEqual(DarkGainCorrection.Dark, camera.DarkGainCorrection);
            // Doubles are compared with no tolerance, so the helper has to hold these exact
            // literals; a value reached by arithmetic that rounds differently, such as 0.1 + 0.2
            // for 0.3, would fail.
            Assert.AreEqual(1.0, camera.ExposureTime);
            Assert.IsTrue(camera.Inserted);
            Assert.AreEqual("BM-Eagle", camera.Name);
            Assert.AreEqual(0.01, camera.PreExposurePauseTime);
            Assert.IsTrue(camera.PreExposureSupported);
            Assert.AreEqual(0.02, camera.PreExposureTime);
            Assert.AreEqual(Shutter.Closed, camera.Shutter);

            var scanningDetector = data.Acquisition.ScanningDetector;
            Assert.AreEqual(ScanningDetectorType.Exotic, scanningDetector.DetectorType);
            Assert.AreEqual(0.5, scanningDetector.Gain);
            Assert.IsTrue(scanningDetector.Inserted);
            Assert.AreEqual("HAADF", scanningDetector.Name);
            Assert.AreEqual(0.1, scanningDetector.Offset);

            var scanSettings = data.Acquisition.ScanSettings;
            Assert.AreEqual(1.0e-6, scanSettings.DwellTime);
            // Resolution, scan area and reduced area are separate literals, and nothing here
            // requires them to agree with one another; a 512 by 512 scan area inside a 2048 by
            // 2048 resolution passes.
            Assert.AreEqual(new Rectangle(0, 0, 512, 512), scanSettings.ReducedArea);
            Assert.AreEqual(new Size(2048, 2048), scanSettings.Resolution);
            Assert.AreEqual(new Rectangle(0, 0, 512, 512), scanSettings.ScanArea);
            Assert.AreEqual(0.3, scanSettings.ScanRotation);

            // The count is checked first, so an empty list fails with a count message instead of
            // an index exception on the next line.
            Assert.AreEqual(1, data.Acquisition.AnalyticalDetectors.Count);
            var detector = data.Acquisition.AnalyticalDetectors[0];
            Assert.AreEqual(0.1, detector.AzimuthAngle);
            Assert.AreEqual(new Point(4, 4), detector.Binning);
            Assert.AreEqual(0.1, detector.CollectionAngle);
            Assert.AreEqual("EDX", detector.DetectorName);
            Assert.AreEqual("DetectorType", detector.DetectorType);
            Assert.AreEqual(1.0e-6, detector.Dispersion);
            Assert.AreEqual(1.0e-6, detector.ElectronicsNoise);
            Assert.AreEqual(0.1, detector.ElevationAngle);
            Assert.IsTrue(detector.Enabled);
            Assert.AreEqual(1000, detector.InputCountRate);
            Assert.IsTrue(detector.Inserted);
            Assert.AreEqual(1.0e-6, detector.LiveTime);
            Assert.AreEqual(1.0, detector.MixContribution);
            Assert.AreEqual(0.1, detector.OffsetEnergy);
            Assert.AreEqual(1000, detector.OutputCountRate);
            Assert.AreEqual(1.0e-8, detector.PulseProcessTime);
            Assert.AreEqual(1.0e-6, detector.RealTime);
            Assert.AreEqual(ShutterState.Overscan, detector.ShutterState);

            // NUnit compares numbers of different types by value, so integer literals such as
            // 200000 also match a property held as a double.
            Assert.AreEqual(200000, data.Gun.AccelerationVoltage);
            Assert.AreEqual(4000, data.Gun.ExtractorVoltage);
            Assert.AreEqual(2300, data.Gun.Filament);
            Assert.AreEqual(100, data.Gun.GunLens);
            Assert.AreEqual(SourceType.SchottkyEmitter, data.Gun.Sourcetype);
            Assert.AreEqual(0.1, data.Gun.WehneltBias);

            var optics = data.Optics;
            Assert.AreEqual(0.1, optics.BeamDiameter);
            // Both components of a two-dimensional setting go into one array, so a single
            // assertion reports both; the arrays are compared element by element, in order.
            Assert.AreEqual(new[] { 0.1, 0.2 }, new[] { optics.BeamShift.X, optics.BeamShift.Y });
            Assert.AreEqual(new[] { 0.01, 0.02 }, new[] { optics.BeamTilt.X, optics.BeamTilt.Y });
            Assert.AreEqual(0.145, optics.Cameralength);
            Assert.AreEqual(ColumnOperatingMode.Tem, optics.ColumnOperatingMode);
            Assert.AreEqual(ColumnOperatingTemSubMode.Imaging, optics.ColumnOperatingTemSubMode);
            Assert.AreEqual(new[] { 0.02, 0.03 }, new[] { optics.CondenserStigmator.X, optics.CondenserStigmator.Y });
            Assert.AreEqual(1.0e-7, optics.Defocus);
            Assert.AreEqual(1.0e-6, optics.Focus);
            Assert.AreEqual(new[] { 0.001, 0.003 }, new[] { optics.GunStigmator.X, optics.GunStigmator.Y });
            Assert.AreEqual(IlluminationMode.SPEC, optics.IlluminationMode);
            Assert.AreEqual(IlluminationProbeSubMode.DIFF, optics.IlluminationProbeSubMode);
            Assert.AreEqual(new[] { 0.001, 0.001 }, new[] { optics.ImageShift.X, optics.ImageShift.Y });
            Assert.AreEqual(0.1, optics.Intensity);
            Assert.AreEqual(ObjectiveLensMode.Lowmag, optics.ObjectiveLensMode);
            Assert.AreEqual(new[] { 0.01, 0.02 }, new[] { optics.ObjectiveStigmator.X, optics.ObjectiveStigmator.Y });
            Assert.AreEqual(ProbeMode.Micro, optics.ProbeMode);
            Assert.AreEqual(ProjectorMode.INDIFF, optics.ProjectorMode);
            Assert.AreEqual(2, optics.SpotIndex);
            Assert.AreEqual(1.0e-9, optics.StemDefocus);
            Assert.AreEqual(0.1, optics.StemFieldOfView);
            Assert.AreEqual(1.0, optics.StemMagnification);
            Assert.AreEqual(6000, optics.TemMagnification.Value);
            Assert.AreEqual(HighMagnificationSubMode.DIFF, optics.TemMagnification.SubMode);

            var energyFilter = optics.EnergyFilter;
            Assert.AreEqual(0.001, energyFilter.AccelerationVoltageOffset);
            Assert.AreEqual(0.002, energyFilter.DriftTubeVoltage);
            Assert.IsTrue(energyFilter.EnergySelectionSlitInserted);
            Assert.AreEqual(0.003, energyFilter.EnergySelectionSlitWidth);
            Assert.AreEqual(0.004, energyFilter.EnergyShift);
            Assert.AreEqual(0.005, energyFilter.EntranceApertureDiameter);
            Assert.AreEqual(EntranceApertureType.Big, energyFilter.EntranceApertureType);

            Assert.AreEqual("Sample description", data.Sample.Description);
            Assert.AreEqual("Sample ID", data.Sample.ID);
            Assert.AreEqual(Holder.SideEntry, data.Stage.Holder);
            var position = data.Stage.Position;
            // The five stage coordinates are read in the constructor's order X, Y, Z, Alpha, Beta,
            // and the distinct values 0.01 through 0.05 show that no two were swapped.
            Assert.AreEqual(new[] { 0.01, 0.02, 0.03, 0.04, 0.05 }, new[] { position.X, position.Y, position.Z, position.Alpha, position.Beta });
            Assert.AreEqual(SampleLoader.Inserted, data.Stage.SampleLoader);
            Assert.AreEqual(1.0e-10, data.Vacuum.ProjectionChamberPressure);
            Assert.AreEqual(2.0e-10, data.Vacuum.SamplePressure);
            Assert.AreEqual(VacuumMode.UltraHighVacuum, data.Vacuum.VacuumMode);
        }

        [Test]
        public void CreateMicroscopeImage_GivesImageOfEveryPixel100WithOwnMetadataAndMicrometreScale()
        {
            // Width and height differ, 64 by 32, so an image built with the two swapped would fail
            // the size check.
            var image = MicroscopeImageTestHelper.CreateMicroscopeImage(64, 32);

            Assert.AreEqual(new Size(64, 32), image.RawImage.Size);
            // GetPixel takes the column first; each of the 64 times 32, that is 2048, pixels must
            // hold 100.
            for (int y = 0; y < 32; y++)
            {
                for (int x = 0; x < 64; x++)
                {
                    Assert.AreEqual(100, image.RawImage.GetPixel(x, y));
                }
            }

            // Only the sample ID of the attached metadata is checked, against the same literal as
            // in the first test.
            Assert.AreEqual("Sample ID", image.MicroscopeData.Sample.ID);
            // A second, one-pixel image must not share the first image's metadata object, so
            // changing one image's metadata cannot reach another image.
            Assert.AreNotSame(image.MicroscopeData, MicroscopeImageTestHelper.CreateMicroscopeImage(1, 1).MicroscopeData);
            var scale = image.SpatialScale;
            // A scale of 1.0e-6 metres on both axes is one micrometre per pixel, so the 64-pixel
            // width spans 64 micrometres.
            foreach (var value in new[] { scale.Scale.X, scale.Scale.Y })
            {
                Assert.AreEqual(1.0e-6, value.Value);
                Assert.AreEqual(Unit.Meter, value.Unit);
            }

            // The unit is checked even for a zero offset, because a zero in any unit would pass on
            // the value alone.
            foreach (var value in new[] { scale.Offset.X, scale.Offset.Y })
            {
                Assert.AreEqual(0, value.Value);
                Assert.AreEqual(Unit.Meter, value.Unit);
            }
        }
    }
}
