/*
 * Checks that the OmpMoq test helper installs a mocked instrument into OmpFactory, exposes the
 * same mock objects through the instrument's column, optics, stage, source and detector graph, and
 * removes it again on disposal. Each test creates or wraps an OmpMoq in a using block or disposes
 * it explicitly, then reads values back through OmpFactory.Instrument or through the helper's
 * Get...Mock methods. The TearDown resets the factory, so a test that fails before disposing
 * cannot leave its mock installed for the next one.
 */
using System.Drawing;
using System.Linq;
using NUnit.Framework;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.Applications.Common.Types;
using Rendario.SharedObjects;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class OmpMoqTests
    {
        [TearDown]
        public void TearDown()
        {
            // This reset runs even when an assertion fails before a test reaches its own Dispose,
            // so the static instrument never carries over into another test.
            OmpFactory.SetInstrument(null);
        }

        [Test]
        public void Mock_IsInstalledWithItsGraphAndRemovedOnDispose()
        {
            var ompMoq = OmpMoq.CreateOperationalMicroscope();
            // The instrument is captured now because the factory returns null after Dispose, yet
            // IsDisposed must still be checked on this same object.
            var instrument = OmpFactory.Instrument;

            // AreSame checks reference identity: each part reached through the instrument must be
            // the very mock the helper exposes, so setups made on the helper's mocks take effect
            // through the factory.
            Assert.AreSame(ompMoq.Instrument.Object, instrument);
            Assert.AreSame(ompMoq.Illumination.Object, instrument.Column.Optics.Illumination);
            Assert.AreSame(ompMoq.Projection.Object, instrument.Column.Optics.Projection);
            Assert.AreSame(ompMoq.EnergyFilter.Object, instrument.Column.Optics.Energyfilter);
            Assert.AreSame(ompMoq.PiezoStage.Object, instrument.Column.Stage.PiezoStage);
            Assert.AreSame(ompMoq.Autoloader.Object, instrument.Autoloader);
            // AGunLens is compared as it stands, without .Object, and must be the same object that
            // the field emission source returns from GetGunLens.
            Assert.AreSame(ompMoq.AGunLens, instrument.Column.Source.FieldEmissionSource.GetGunLens());
            Assert.IsNotNull(instrument.Column.Optics.Projection.Alignments);
            // CreateOperationalMicroscope sets the column valves open and the high voltage on by
            // default.
            Assert.AreEqual(ValveState.Open, instrument.Vacuum.ColumnValvesState);
            Assert.AreEqual(HighVoltageState.On, instrument.Column.Source.HVState);
            Assert.IsFalse(instrument.IsDisposed);

            ompMoq.Dispose();

            // Disposing the helper both disposes the mocked instrument and clears OmpFactory, as
            // these two assertions require.
            Assert.IsTrue(instrument.IsDisposed);
            Assert.IsNull(OmpFactory.Instrument);
            // ReplaceInstrumentWithMock returns a disposable scope: the mock is installed only
            // inside the using block, and the factory is null again once the block ends.
            using (OmpMoq.ReplaceInstrumentWithMock())
            {
                Assert.IsNotNull(OmpFactory.Instrument.Column.Optics.Illumination);
            }

            Assert.IsNull(OmpFactory.Instrument);
        }

        [Test]
        public void StubSuperXDetector_StubsTheSharedSuperXDetector()
        {
            using (OmpMoq.CreateOmpMockAndReplaceInstrumentWithMockedInstrument(2))
            {
                OmpMoq.StubSuperXDetector(2.5e-6);

                // ToList enumerates the detectors once, so the count and identity checks below see
                // the same entries.
                var detectors = OmpFactory.Instrument.Detectors.EdxDetectors.ToList();
                Assert.AreEqual(2, detectors.Count);
                // Two entries but one distinct object: each EDX detector slot returns the same
                // shared Super-X stub, so the cast of detectors[0] stands for both.
                Assert.AreEqual(1, detectors.Distinct().Count());
                // The shaping times hold exactly the single value passed to StubSuperXDetector,
                // 2.5e-6, and nothing else.
                CollectionAssert.AreEqual(new[] { 2.5e-6 }, ((ISuperXDetector)detectors[0]).ShapingTimes);
            }
        }

        [Test]
        public void ActivateEnergyFilterOmpMock_SetsRangesAndNameAndKeepsWrittenValues()
        {
            using (var ompMoq = new OmpMoq())
            {
                // The energy filter mock is activated before it is read through the factory; the
                // writes below then show that its properties store the values written to them.
                ompMoq.ActivateEnergyFilterOmpMock();
                var energyFilter = OmpFactory.Instrument.Column.Optics.Energyfilter;

                energyFilter.PrismEnergyShift = 5;
                energyFilter.DriftTubeVoltage = 12;
                energyFilter.Mode = 2;

                Assert.AreEqual(5, energyFilter.PrismEnergyShift);
                Assert.AreEqual(12, energyFilter.DriftTubeVoltage);
                Assert.AreEqual(2, energyFilter.Mode);
                // The same name and range check from OmpMockTests is applied here, so both mock
                // helpers are held to one set of expectations.
                OmpMockTests.AssertEnergyFilterNameAndRanges(energyFilter);
            }
        }

        [Test]
        public void CameraMocks_HoldTheirAreasBinningsModesNamesAndLocations()
        {
            using (var ompMoq = new OmpMoq())
            {
                var acqParams = ompMoq.GetCameraAcqParamsMock();
                // The generic camera parameters report a 2048 by 2048 maximum area with a 1024 by
                // 1024 readout area, 1x1 binning as the single supported binning, electronic
                // shuttering and zero exposure time.
                Assert.AreEqual(new Rectangle(0, 0, 2048, 2048), acqParams.Readout.MaxArea);
                Assert.AreEqual(new Rectangle(0, 0, 1024, 1024), acqParams.Readout.Area);
                Assert.AreEqual(new[] { 1, 1 }, new[] { acqParams.Readout.Binning.X, acqParams.Readout.Binning.Y });
                Assert.AreEqual(1, acqParams.Readout.SupportedBinnings.Single().X);
                Assert.AreEqual(ShutteringMode.Electronic, acqParams.Shuttering.ShutteringMode);
                Assert.AreEqual(0, acqParams.Exposure.ExposureTime);

                var directDetection = ompMoq.GetDirectDetectionCameraAcqParamsMock();
                Assert.AreEqual(new Rectangle(0, 0, 4096, 4096), directDetection.Readout.Area);
                // The direct-detection parameters also implement IFractionatingParams, and
                // fractionation comes enabled.
                Assert.IsTrue(((IFractionatingParams)directDetection).FractionationType.Enabled);
                Assert.AreEqual(new Rectangle(0, 0, 4096, 4096), ompMoq.GetCetaAcqParamsMock().Readout.MaxArea);
                // The FluCam mock is cast to IDetector to reach its Name.
                Assert.AreEqual("flucam", ((IDetector)ompMoq.GetFluCamMock()).Name);

                // Each detector mock carries its own name and location, so the plain camera
                // ('Ceta') and the Ceta camera ('BM-Ceta') can be told apart.
                var camera = ompMoq.GetCameraDetectorMock();
                Assert.AreEqual("Ceta", camera.Name);
                Assert.AreEqual(CameraLocation.SEMCamera, camera.Location);
                Assert.IsTrue(camera.Properties.Insertable);
                Assert.AreEqual(DetectorInsertionState.Inserted, camera.InsertionState);
                Assert.AreEqual("BM-Ceta", ompMoq.GetCetaCameraDetectorMock().Name);

                var bioQuantum = ompMoq.GetBioQuantumCameraDetectorMock();
                Assert.AreEqual("BM-BioQuantum", bioQuantum.Name);
                Assert.AreEqual(10, bioQuantum.InsertionDelay);
                // The BioQuantum detector reports an insertion delay of 10, and its default
                // acquisition parameters are fractionating with fractionation enabled.
                Assert.IsTrue(((IFractionatingParams)bioQuantum.GetDefaultAcqParams()).FractionationType.Enabled);
                var falcon = ompMoq.GetFalconECCameraDetectorMock();
                Assert.AreEqual("BM-Falcon", falcon.Name);
                Assert.IsTrue(falcon.SupportsVaridistantFractionation);
                var dragonFly = ompMoq.GetDragonFlyCameraDetectorMock();
                // The DragonFly mock is named EF-Falcon and sits at the SEEComCamera location,
                // unlike the plain camera at SEMCamera.
                Assert.AreEqual("EF-Falcon", dragonFly.Name);
                Assert.AreEqual(CameraLocation.SEEComCamera, dragonFly.Location);

                // Setting mocks wrap a detector mock and acquisition parameters, so their detector
                // names and readout areas agree with the detector mocks above; the Falcon EC
                // setting carries IFalconAcqParams.
                Assert.AreEqual("Ceta", ompMoq.GetCameraSettingMock().CameraDetector.Name);
                var cetaSetting = ompMoq.GetCetaCameraSettingMock();
                Assert.AreEqual("BM-Ceta", cetaSetting.CameraDetector.Name);
                Assert.AreEqual(new Rectangle(0, 0, 2048, 2048), cetaSetting.AcqParams.Readout.MaxArea);
                Assert.IsInstanceOf<IFalconAcqParams>(ompMoq.GetFalconECCameraSettingMock().AcqParams);
            }
        }

        [Test]
        public void ListMocks_HoldTheMechanismsAndStemDetectorsInOrder()
        {
            using (var ompMoq = new OmpMoq())
            {
                var mechanisms = ompMoq.GetApertureMechanismMock();
                // CollectionAssert.AreEqual compares in order, so the list must be C1, OL, SAPD,
                // C2; only C1 and OL are retractable and only C2 is unidirectional.
                CollectionAssert.AreEqual(new[] { ApertureMechanismId.C1, ApertureMechanismId.OL, ApertureMechanismId.SAPD, ApertureMechanismId.C2 }, mechanisms.Select(x => x.Id));
                CollectionAssert.AreEqual(new[] { ApertureMechanismType.Bidirectional, ApertureMechanismType.Bidirectional, ApertureMechanismType.Bidirectional, ApertureMechanismType.Unidirectional }, mechanisms.Select(x => x.Type));
                CollectionAssert.AreEqual(new[] { true, true, false, false }, mechanisms.Select(x => x.IsRetractable));
                // Each mechanism is passed to the aperture check shared with OmpMockTests.
                mechanisms.ForEach(OmpMockTests.AssertApertures);

                var stemDetectors = ompMoq.GetStemDetectorsMock();
                // The six STEM detectors come in a fixed order that pairs each name with its
                // Detector id by position, e.g. 'haadf' with STEM2Plus and 'df-s' with STEMDFS.
                CollectionAssert.AreEqual(new[] { "haadf", "bf", "bf-s", "df2", "df4", "df-s" }, stemDetectors.Select(x => x.Name));
                CollectionAssert.AreEqual(new[] { Detector.STEM2Plus, Detector.STEM3Bf, Detector.STEMBFS, Detector.STEM4DfInner, Detector.STEM5DfOuter, Detector.STEMDFS }, stemDetectors.Select(x => x.Id));
                // Every STEM detector must be retractable, of STEM type and inserted, with a gain
                // range topping out at 1 and an offset range starting at 0.
                Assert.IsTrue(stemDetectors.All(x => x.IsRetractable && x.Type == DetectorType.Stem && x.InsertionState == DetectorInsertionState.Inserted));
                Assert.IsTrue(stemDetectors.All(x => x.GetGainRange().Max == 1 && x.GetOffsetRange().Min == 0));
            }
        }

        [Test]
        public void Fakes_AnswerThroughTheInstrumentAsWritten()
        {
            using (var ompMoq = new OmpMoq())
            {
                // The fakes are applied in turn to the same installed instrument, and each answer
                // is then read back through OmpFactory rather than through the helper's mocks.
                ompMoq.FakeTitan();
                ompMoq.FakeStemMode();
                ompMoq.FakeFluCamDetectors();
                var instrument = OmpFactory.Instrument;

                Assert.AreEqual(MicroscopeType.Titan, instrument.Configuration.ProductFamily);
                // With these fakes applied, STEM shows up consistently on the instrument mode, the
                // projection (nano optical mode) and the illumination (nanoprobe).
                Assert.AreEqual(InstrumentMode.STEM, instrument.Mode);
                Assert.AreEqual(OpticalMode.Nano, instrument.Column.Optics.Projection.OpticalMode);
                Assert.AreEqual(ProjectionMode.STEM, instrument.Column.Optics.Projection.Mode);
                Assert.AreEqual(ProbeMode.NANOPROBE, instrument.Column.Optics.Illumination.ProbeMode);
                Assert.AreEqual(Omp.Interface.IlluminationMode.STEM, instrument.Column.Optics.Illumination.IlluminationMode);
                // After FakeFluCamDetectors, FindFluCam on the acquisition returns a detector
                // named 'flucam', the same name GetFluCamMock reports.
                Assert.AreEqual("flucam", ((IDetector)instrument.Acquisition.FindFluCam()).Name);
            }
        }
    }
}
