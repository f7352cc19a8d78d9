/*
 * Tests OmpMock, which builds a mocked instrument object graph, installs it in OmpFactory and
 * fills it with starting values, camera, aperture and detector mocks, and fake acquisitions. The
 * tests check that the installed graph is made of the objects the mock exposes and is removed on
 * Dispose. They also check that the Activate methods give a fixed starting state whose properties
 * keep what is written, that the Get methods return mocks holding fixed literals, and that the
 * Fake methods answer as set up, including when two are combined in order.
 */
using System.Drawing;
using System.Linq;
using NUnit.Framework;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.Applications.Common.Types;
using Rendario.Imaging;
using Rendario.SharedObjects;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class OmpMockTests
    {
        [TearDown]
        public void TearDown()
        {
            // Clears the factory even when a test fails before disposing its mock, so no
            // instrument carries over into the next test.
            OmpFactory.SetInstrument(null);
        }

        [Test]
        public void Mock_IsInstalledWithItsGraphAndRemovedOnDispose()
        {
            // The factory method installs the mock right away, since OmpFactory.Instrument is read
            // next with no activation step; the valve state passed in is what the vacuum reports.
            var ompMock = OmpMock.CreateOperationalMicroscope(ValveState.Closed);
            var instrument = OmpFactory.Instrument;

            // AreSame checks identity, so setting up a sub-object the mock exposes, such as
            // Illumination, sets up what code reaching it through the instrument graph sees.
            Assert.AreSame(ompMock.Instrument, instrument);
            Assert.AreSame(ompMock.Illumination, instrument.Column.Optics.Illumination);
            Assert.AreSame(ompMock.Projection, instrument.Column.Optics.Projection);
            Assert.AreSame(ompMock.EnergyFilter, instrument.Column.Optics.Energyfilter);
            Assert.AreSame(ompMock.ProbeCorrector, instrument.Column.Optics.ProbeCorrector);
            Assert.AreSame(ompMock.PiezoStage, instrument.Column.Stage.PiezoStage);
            Assert.AreSame(ompMock.AGunLens, instrument.Column.Source.FieldEmissionSource.GetGunLens());
            Assert.AreSame(ompMock.MetadataConverterHelper, instrument.MetadataConverterHelper);
            Assert.IsNotNull(instrument.Column.Optics.Projection.Alignments);
            Assert.AreEqual(ValveState.Closed, instrument.Vacuum.ColumnValvesState);
            Assert.AreEqual(HighVoltageState.Off, instrument.Column.Source.HVState);
            Assert.IsFalse(instrument.IsDisposed);

            // Dispose both marks the instrument as disposed and empties the factory.
            ompMock.Dispose();

            Assert.IsTrue(instrument.IsDisposed);
            Assert.IsNull(OmpFactory.Instrument);
            // ReplaceInstrumentWithMock installs a fresh graph only for the using block and leaves
            // the factory empty again after it.
            using (OmpMock.ReplaceInstrumentWithMock())
            {
                Assert.IsNotNull(OmpFactory.Instrument.Column.Optics.Illumination);
            }

            Assert.IsNull(OmpFactory.Instrument);
        }

        [Test]
        public void StubSuperXDetector_StubsTheSharedSuperXDetector()
        {
            // The argument gives three EDX detectors; StubSuperXDetector makes them all one shared
            // object, so Distinct counts 1, and that object's only shaping time is the value
            // passed.
            using (OmpMock.CreateOmpMockAndReplaceInstrumentWithMockedInstrument(3))
            {
                OmpMock.StubSuperXDetector(2.5e-6);

                var detectors = OmpFactory.Instrument.Detectors.EdxDetectors.ToList();
                Assert.AreEqual(3, detectors.Count);
                Assert.AreEqual(1, detectors.Distinct().Count());
                CollectionAssert.AreEqual(new[] { 2.5e-6 }, ((ISuperXDetector)detectors[0]).ShapingTimes);
            }
        }

        [Test]
        public void ActivateOmpMock_SetsTheStartingStateAndKeepsWrittenValues()
        {
            using (var ompMock = new OmpMock())
            {
                // The starting state below is fixed, with IlluminationProbeSubMode null rather
                // than any member of its enum.
                ompMock.ActivateOmpMock();
                var column = OmpFactory.Instrument.Column;
                var illumination = column.Optics.Illumination;

                Assert.AreEqual(ColumnOperatingMode.Full, column.Mode.ColumnOperatingMode);
                Assert.IsTrue(column.Mode.Eftem);
                Assert.IsNull(column.Mode.IlluminationProbeSubMode);
                Assert.AreEqual(SharedObjects.IlluminationMode.Probe, column.Mode.IlluminationMode);
                Assert.AreEqual(ObjectiveLensMode.On, column.Mode.ObjectiveLensMode);
                Assert.AreEqual(ProjectorMode.Imaging, column.Mode.ProjectorMode);
                Assert.AreEqual(ProjectionMode.Imaging, column.Optics.Projection.Mode);
                Assert.AreEqual(ProbeMode.Parallel, illumination.ProbeMode);
                Assert.AreEqual(0.001, illumination.BeamConvergence);
                Assert.AreEqual(10000, illumination.StemMagnification);
                Assert.AreEqual(new SizeF(0, 0), illumination.BeamShift);
                Assert.IsTrue(illumination.IsIntensityDefocusAvailable);
                Assert.AreEqual(StageState.Ready, column.Stage.State);
                Assert.AreEqual(SourceType.XFEG, column.Source.Type);
                // The column's aperture mechanisms come in the order CL, OL, SA, the same order
                // that the list test pins for the mechanism mock.
                CollectionAssert.AreEqual(new[] { ApertureMechanismId.CL, ApertureMechanismId.OL, ApertureMechanismId.SA }, column.ApertureMechanisms.Select(x => x.Id));

                // Every property written here is read back below, so the activated mock must hold
                // written values rather than answer fixed ones; the stage move to a zero position
                // only has to succeed.
                illumination.SpotSizeIndex = 5;
                illumination.Intensity = 0.3;
                illumination.BeamShift = new SizeF(1, 2);
                illumination.ProbeMode = ProbeMode.Convergent;
                column.Optics.Projection.MagnificationIndex = 7;
                column.Optics.AutoNormalizeEnabled = true;
                // A new ColumnMode with only the operating mode set replaces the whole mode
                // object.
                column.Mode = new ColumnMode { ColumnOperatingMode = ColumnOperatingMode.Stem };
                column.Stage.Move(new StagePosition(0, 0, 0, 0, 0), true, default(StageAxisMask));

                Assert.AreEqual(5, illumination.SpotSizeIndex);
                Assert.AreEqual(0.3, illumination.Intensity);
                Assert.AreEqual(new SizeF(1, 2), illumination.BeamShift);
                Assert.AreEqual(ProbeMode.Convergent, illumination.ProbeMode);
                Assert.AreEqual(7, column.Optics.Projection.MagnificationIndex);
                Assert.IsTrue(column.Optics.AutoNormalizeEnabled);
                Assert.AreEqual(ColumnOperatingMode.Stem, column.Mode.ColumnOperatingMode);
            }
        }

        [Test]
        public void ActivateEnergyFilterOmpMock_SetsRangesAndNameAndKeepsWrittenValues()
        {
            using (var ompMock = new OmpMock())
            {
                // The written slit width, offset and mode must read back; the name and ranges are
                // left to the shared check.
                ompMock.ActivateEnergyFilterOmpMock();
                var energyFilter = OmpFactory.Instrument.Column.Optics.Energyfilter;

                energyFilter.SlitWidth = 5;
                energyFilter.HighTensionOffset = 12;
                energyFilter.Mode = 2;

                Assert.AreEqual(5, energyFilter.SlitWidth);
                Assert.AreEqual(12, energyFilter.HighTensionOffset);
                Assert.AreEqual(2, energyFilter.Mode);
                AssertEnergyFilterNameAndRanges(energyFilter);
            }
        }

        [Test]
        public void CameraMocks_HoldTheirAreasBinningsModesNamesAndLocations()
        {
            using (var ompMock = new OmpMock())
            {
                // The general camera parameters read out a 1024 by 1024 area of a 2048 by 2048
                // maximum at binning 1, which is the only supported binning, with an exposure time
                // of 0.
                var acqParams = ompMock.GetCameraAcqParamsMock();
                Assert.AreEqual(new Rectangle(0, 0, 2048, 2048), acqParams.Readout.MaxArea);
                Assert.AreEqual(new Rectangle(0, 0, 1024, 1024), acqParams.Readout.Area);
                Assert.AreEqual(new[] { 1, 1 }, new[] { acqParams.Readout.Binning.X, acqParams.Readout.Binning.Y });
                Assert.AreEqual(1, acqParams.Readout.SupportedBinnings.Single().X);
                Assert.AreEqual(ShutteringMode.AfterSpecimen, acqParams.Shuttering.ShutteringMode);
                Assert.AreEqual(0, acqParams.Exposure.ExposureTime);

                // The direct detection parameters use the full 4096 by 4096 area; the cast throws
                // if the mock lacks the fractionating interface, which fails the test.
                var directDetection = ompMock.GetDirectDetectionCameraAcqParamsMock();
                Assert.AreEqual(new Rectangle(0, 0, 4096, 4096), directDetection.Readout.Area);
                Assert.IsTrue(((IFractionatingParams)directDetection).FractionationType.Enabled);
                Assert.AreEqual(new Rectangle(0, 0, 4096, 4096), ompMock.GetCetaAcqParamsMock().Readout.MaxArea);

                var fluCam = ompMock.GetFluCamMock();
                Assert.AreEqual("flucam", fluCam.Name);
                Assert.AreEqual(1, fluCam.GetDefaultFluCamAcqParams().Binning.Y);

                // The general camera detector sits post column, is dose sensitive and inserted,
                // and its default parameters share the general 1024 by 1024 area.
                var camera = ompMock.GetCameraDetectorMock();
                Assert.AreEqual("Ceta", camera.Name);
                Assert.AreEqual(CameraLocation.PostColumn, camera.Location);
                Assert.IsTrue(camera.Properties.DoseSensitive);
                Assert.AreEqual(DetectorInsertionState.Inserted, camera.InsertionState);
                Assert.AreEqual(new Rectangle(0, 0, 1024, 1024), camera.GetDefaultAcqParams().Readout.Area);
                Assert.AreEqual("BM-Ceta", ompMock.GetCetaCameraDetectorMock().Name);

                // The casts here require the returned mocks to implement the specialised
                // interfaces as well; otherwise the test fails with an InvalidCastException.
                var bioQuantum = (IBioQuantumCameraDetector)ompMock.GetBioQuantumCameraDetectorMock();
                Assert.AreEqual("BM-BioQuantum", bioQuantum.Name);
                Assert.AreEqual(BioQuantumCameraDetectorType.GIF, bioQuantum.CameraType);
                Assert.AreEqual(10, bioQuantum.InsertionDelay);
                var falcon = ompMock.GetFalconECCameraDetectorMock();
                Assert.AreEqual("BM-Falcon", falcon.Name);
                Assert.IsTrue(falcon.SupportsVaridistantFractionation);
                Assert.IsTrue(((IFalconAcqParams)falcon.GetDefaultAcqParams()).FractionationType.Enabled);
                var dragonFly = ompMock.GetDragonFlyCameraDetectorMock();
                Assert.AreEqual("EF-Falcon", dragonFly.Name);
                Assert.AreEqual(CameraLocation.Corrector, dragonFly.Location);

                // Each camera setting pairs a detector mock with matching parameters: the
                // setting's detector name is the detector mock's, and the parameters are of the
                // specialised type for the specialised cameras.
                Assert.AreEqual("Ceta", ompMock.GetCameraSettingMock().CameraDetector.Name);
                var cetaSetting = ompMock.GetCetaCameraSettingMock();
                Assert.AreEqual("BM-Ceta", cetaSetting.CameraDetector.Name);
                Assert.AreEqual(new Rectangle(0, 0, 2048, 2048), cetaSetting.AcqParams.Readout.MaxArea);
                Assert.IsInstanceOf<IFalconAcqParams>(ompMock.GetFalconECCameraSettingMock().AcqParams);
                Assert.IsInstanceOf<IBioQuantumAcqParams>(ompMock.GetBioQuantumCameraSettingMock().AcqParams);
            }
        }

        [Test]
        public void ListMocks_HoldTheMechanismsAndStemDetectorsInOrder()
        {
            using (var ompMock = new OmpMock())
            {
                var mechanisms = ompMock.GetApertureMechanismMock();
                CollectionAssert.AreEqual(new[] { ApertureMechanismId.CL, ApertureMechanismId.OL, ApertureMechanismId.SA }, mechanisms.Select(x => x.Id));
                // Each mechanism is an aperture, retractable and out, and holds the same
                // apertures; Select follows the list's order, so CollectionAssert checks the order
                // too.
                foreach (var mechanism in mechanisms)
                {
                    Assert.AreEqual(ApertureMechanismType.Aperture, mechanism.Type);
                    Assert.IsTrue(mechanism.IsRetractable);
                    Assert.AreEqual(ApertureMechanismState.Out, mechanism.State);
                    AssertApertures(mechanism);
                }

                var stemDetectors = ompMock.GetStemDetectorsMock();
                CollectionAssert.AreEqual(new[] { "haadf", "bf", "bf-s", "df2", "df4", "df-s" }, stemDetectors.Select(x => x.Name));
                // Names and ids are compared position by position, so the n-th name belongs to the
                // n-th id; for example, the first name, haadf, goes with the DF id.
                CollectionAssert.AreEqual(new[] { Detector.DF, Detector.Virtual_BF, Detector.Virtual_LAADF_Inner, Detector.Virtual_LAADF_Back, Detector.Virtual_HAADF, Detector.Virtual_HAADF_Inner }, stemDetectors.Select(x => x.Id));
                Assert.IsTrue(stemDetectors.All(x => x.IsRetractable && x.Type == DetectorType.SingleChannel && x.InsertionState == DetectorInsertionState.Inserted));
                // Only the top of the gain range, 1, and the bottom of the offset range, 0, are
                // pinned.
                Assert.IsTrue(stemDetectors.All(x => x.GetGainRange().Max == 1 && x.GetOffsetRange().Min == 0));
            }
        }

        [Test]
        public void FakeSingleCameraAcquisition_AnswersAsStubbed()
        {
            // The constructor alone installs the instrument here, since the acquisition is read
            // from the factory with no Activate call.
            using (var ompMock = new OmpMock())
            {
                var rawImage = MicroscopeImageTestHelper.CreateMicroscopeImage(4, 2).RawImage;
                var result = new RawImageResult(rawImage, null, null, null);
                var acquisition = OmpFactory.Instrument.Acquisition;

                // The first call sets up the overload taking a camera setting to answer the
                // result, and the second sets up the two-argument overload to answer the raw
                // image; without a repeat count the very objects passed come back, as AreSame
                // checks.
                ompMock.FakeSingleCameraAcquisition(null, result);
                ompMock.FakeSingleCameraAcquisition(rawImage, null);
                // After this call, FindFluCam answers a detector named flucam.
                ompMock.FakeFluCamDetectors();

                Assert.AreSame(result, acquisition.AcquireCcdImage(ompMock.GetCameraSettingMock()));
                Assert.AreSame(rawImage, acquisition.AcquireCcdImage(null, null));
                Assert.AreEqual("flucam", ((IDetector)acquisition.FindFluCam()).Name);
            }
        }

        [Test]
        public void FakeSingleCameraAcquisition_WithRepeat_AnswersOneCopyPerCallThenNothing()
        {
            using (var ompMock = new OmpMock())
            {
                var rawImage = MicroscopeImageTestHelper.CreateMicroscopeImage(4, 2).RawImage;
                var result = new RawImageResult(rawImage, null, null, null);
                var acquisition = OmpFactory.Instrument.Acquisition;

                // With a repeat count, each call answers a new copy for that many calls and then
                // null: three distinct images followed by null on the fourth call, and two results
                // followed by null on the third.
                ompMock.FakeSingleCameraAcquisition(rawImage, null, 3);
                ompMock.FakeSingleCameraAcquisition(null, result, 2);

                var images = Enumerable.Range(0, 3).Select(i => acquisition.AcquireCcdImage(null, null)).ToList();
                Assert.AreEqual(3, images.Distinct().Count());
                // Pixel (3, 1) is the last pixel of the 4 by 2 image, so reading it shows that
                // each copy is at least the source's size and holds 100 there.
                Assert.IsTrue(images.All(x => x != rawImage && x.GetPixel(3, 1) == 100));
                Assert.IsNull(acquisition.AcquireCcdImage(null, null));

                // The cast makes a null argument pick the overload that takes a camera setting.
                var results = Enumerable.Range(0, 2).Select(i => acquisition.AcquireCcdImage((ICameraSetting)null)).ToList();
                Assert.AreEqual(2, results.Distinct().Count());
                Assert.IsTrue(results.All(x => x != result && x.RawImage.GetPixel(0, 0) == 100));
                Assert.IsNull(acquisition.AcquireCcdImage((ICameraSetting)null));
            }
        }

        [Test]
        public void FakeTitanAndFakeStemMode_AnswerAsWritten()
        {
            using (var ompMock = new OmpMock())
            {
                ompMock.FakeTitan();
                ompMock.FakeStemMode();
                var instrument = OmpFactory.Instrument;

                Assert.AreEqual(MicroscopeType.Titan, instrument.Configuration.ProductFamily);
                // After both fakes the instrument reads as STEM, with diffraction optics, low
                // magnification projection and a convergent probe.
                Assert.AreEqual(InstrumentMode.STEM, instrument.Mode);
                Assert.AreEqual(OpticalMode.Diffraction, instrument.Column.Optics.Projection.OpticalMode);
                Assert.AreEqual(ProjectionMode.LowMagnification, instrument.Column.Optics.Projection.Mode);
                Assert.AreEqual(ProbeMode.Convergent, instrument.Column.Optics.Illumination.ProbeMode);
                // Both SharedObjects and the interface namespace define an IlluminationMode, so
                // each use in this file names its namespace.
                Assert.AreEqual(Omp.Interface.IlluminationMode.Probe, instrument.Column.Optics.Illumination.IlluminationMode);
            }
        }

        [Test]
        public void FakeStemModeThenActivateOmpMock_ReadsTheActivatedAndWrittenValues()
        {
            using (var ompMock = new OmpMock())
            {
                // Order matters here: ActivateOmpMock after FakeStemMode replaces the STEM answers
                // with its own starting values, so Imaging and Parallel are read, and written
                // values read back.
                ompMock.FakeStemMode();
                ompMock.ActivateOmpMock();
                var optics = OmpFactory.Instrument.Column.Optics;

                Assert.AreEqual(ProjectionMode.Imaging, optics.Projection.Mode);
                Assert.AreEqual(ProbeMode.Parallel, optics.Illumination.ProbeMode);

                optics.Projection.Mode = ProjectionMode.Diffraction;

                Assert.AreEqual(ProjectionMode.Diffraction, optics.Projection.Mode);
            }
        }

        /// <summary>
        /// The name and ranges that both mocks' ActivateEnergyFilterOmpMock set.
        /// </summary>
        internal static void AssertEnergyFilterNameAndRanges(IEnergyFilter energyFilter)
        {
            // Each range is checked as a Min and Max pair, for example a slit width of 0 to 12;
            // the getter is called once for each end, so it must answer the same range both times.
            Assert.AreEqual("Quantum", energyFilter.Name);
            Assert.AreEqual(new[] { -10000.0, 10000.0 }, new[] { energyFilter.GetPrismEnergyShiftRange().Min, energyFilter.GetPrismEnergyShiftRange().Max });
            Assert.AreEqual(new[] { -50.0, 3000.0 }, new[] { energyFilter.GetHighTensionOffsetRange().Min, energyFilter.GetHighTensionOffsetRange().Max });
            Assert.AreEqual(new[] { 0.0, 12.0 }, new[] { energyFilter.GetSlitWidthRange().Min, energyFilter.GetSlitWidthRange().Max });
        }

        /// <summary>
        /// The apertures that every mechanism of both mocks holds.
        /// </summary>
        internal static void AssertApertures(IApertureMechanism mechanism)
        {
            // Names and diameters are compared in order, so each position pairs a name with the
            // matching diameter, for example 20 with 20.0, and the selected aperture is the first
            // one, 20.
            CollectionAssert.AreEqual(new[] { "20", "50", "70", "100" }, mechanism.Apertures.Select(x => x.Name));
            CollectionAssert.AreEqual(new[] { 20.0, 50, 70, 100 }, mechanism.Apertures.Select(x => x.Diameter));
            Assert.AreEqual("20", mechanism.SelectedAperture.Name);
        }
    }
}
