/*
 * Tests the helpers that change the instrument's state for the length of a using block and put it
 * back on Dispose: opening the column valves, switching the column to low or high magnification
 * STEM or TEM, and TEM diffraction. Each test starts from an OmpMoq whose column mode is a
 * settable property set to StartMode and whose configuration reports STEM as available. Each test
 * reads the effect back through OmpFactory.Instrument, which therefore has to expose those same
 * mocks.
 */
using Moq;
using NUnit.Framework;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.SharedObjects;

namespace Rendario.Applications.Common.TestUtils.Tests
{
    [TestFixture]
    public class ModeSwitcherTests
    {
        /// <summary>
        /// Every field except Eftem differs from what the STEM and TEM switches set, so the checks
        /// after each using block can tell a restored mode from one that was left switched.
        /// </summary>
        private static readonly ColumnMode StartMode = new ColumnMode { ColumnOperatingMode = ColumnOperatingMode.Full, ObjectiveLensMode = ObjectiveLensMode.On, ProjectorMode = ProjectorMode.Imaging, ProbeMode = ProbeMode.Micro, Eftem = true };

        private OmpMoq ompMoq;

        [SetUp]
        public void SetUp()
        {
            ompMoq = new OmpMoq();
            // SetupProperty makes Mode keep whatever a helper writes, so both the switched mode
            // and the restored one can be read back.
            ompMoq.Column.SetupProperty(x => x.Mode, StartMode);
            ompMoq.Configuration.Setup(x => x.StemAvailable).Returns(true);
        }

        [TearDown]
        public void TearDown()
        {
            // TearDown runs after failing tests too, so the mock is disposed whatever the result.
            ompMoq.Dispose();
        }

        [Test]
        public void OpenColumnValves_OpensClosedValvesAndClosesThemOnDispose()
        {
            ompMoq.Vacuum.Setup(x => x.ColumnValvesState).Returns(ValveState.Closed);

            using (new OpenColumnValves())
            {
                // Inside the block the closed valves have been opened once and not yet closed; the
                // close is expected only on Dispose.
                ompMoq.Vacuum.Verify(x => x.OpenColumnValves(), Times.Once());
                ompMoq.Vacuum.Verify(x => x.CloseColumnValves(), Times.Never());
            }

            ompMoq.Vacuum.Verify(x => x.CloseColumnValves(), Times.Once());
        }

        [Test]
        public void OpenColumnValves_LeavesOpenValvesAlone()
        {
            // Valves that are already open are neither opened nor closed, so the helper leaves
            // them as it found them.
            ompMoq.Vacuum.Setup(x => x.ColumnValvesState).Returns(ValveState.Open);

            new OpenColumnValves().Dispose();

            ompMoq.Vacuum.Verify(x => x.OpenColumnValves(), Times.Never());
            ompMoq.Vacuum.Verify(x => x.CloseColumnValves(), Times.Never());
        }

        [Test]
        public void SwitchToLmStemMode_SetsStemRetractsInsertedRetractableEdxDetectorsAndRestoresOnDispose()
        {
            // Only a detector that is both retractable and inserted is retracted; the fixed
            // detector and the already retracted one cover the two ways of being skipped.
            var toRetract = EdxDetector(true, DetectorInsertionState.Inserted);
            var fixedInPlace = EdxDetector(false, DetectorInsertionState.Inserted);
            var retracted = EdxDetector(true, DetectorInsertionState.Retracted);
            ompMoq.Detectors.Setup(x => x.EdxDetectors).Returns(new[] { toRetract.Object, fixedInPlace.Object, retracted.Object });

            using (StemMode.SwitchToLmStemMode())
            {
                var mode = OmpFactory.Instrument.Column.Mode;
                Assert.AreEqual(ColumnOperatingMode.Stem, mode.ColumnOperatingMode);
                Assert.AreEqual(ObjectiveLensMode.Lowmag, mode.ObjectiveLensMode);
                Assert.AreEqual(ProjectorMode.Stem, mode.ProjectorMode);
                Assert.AreEqual(ProbeMode.Convergent, mode.ProbeMode);
                Assert.IsTrue(mode.Eftem);
            }

            Assert.AreEqual(StartMode, OmpFactory.Instrument.Column.Mode);
            toRetract.Verify(x => x.Retract(), Times.Once());
            fixedInPlace.Verify(x => x.Retract(), Times.Never());
            retracted.Verify(x => x.Retract(), Times.Never());
        }

        [Test]
        public void SwitchToHmStemMode_SetsStemWithoutRetractingDetectors()
        {
            // This is the same kind of detector that the low magnification switch retracts, so
            // Never shows that the high magnification switch leaves detectors in place.
            var detector = EdxDetector(true, DetectorInsertionState.Inserted);
            ompMoq.Detectors.Setup(x => x.EdxDetectors).Returns(new[] { detector.Object });

            using (StemMode.SwitchToHmStemMode())
            {
                Assert.AreEqual(ObjectiveLensMode.HighMagnification, OmpFactory.Instrument.Column.Mode.ObjectiveLensMode);
            }

            detector.Verify(x => x.Retract(), Times.Never());
        }

        [Test]
        public void StemMode_IsInconclusiveWhereStemIsNotAvailable()
        {
            // With STEM unavailable, the switch throws NUnit's InconclusiveException, which
            // reports the calling test as inconclusive rather than failed, and the mode must still
            // be StartMode.
            ompMoq.Configuration.Setup(x => x.StemAvailable).Returns(false);

            Assert.Throws<InconclusiveException>(() => StemMode.SwitchToLmStemMode());
            Assert.AreEqual(StartMode, OmpFactory.Instrument.Column.Mode);
        }

        [Test]
        public void TemMode_SetsTemAndRestoresOnDispose()
        {
            using (TemMode.SwitchToLmTemMode())
            {
                var mode = OmpFactory.Instrument.Column.Mode;
                Assert.AreEqual(ColumnOperatingMode.Tem, mode.ColumnOperatingMode);
                Assert.AreEqual(ObjectiveLensMode.Lowmag, mode.ObjectiveLensMode);
                Assert.AreEqual(ProjectorMode.Tem, mode.ProjectorMode);
                Assert.AreEqual(ProbeMode.Parallel, mode.ProbeMode);
                Assert.IsTrue(mode.Eftem);
            }

            Assert.AreEqual(StartMode, OmpFactory.Instrument.Column.Mode);
            using (TemMode.SwitchToHmTemMode())
            {
                Assert.AreEqual(ObjectiveLensMode.HighMagnification, OmpFactory.Instrument.Column.Mode.ObjectiveLensMode);
            }
        }

        [Test]
        public void TemDiffractionMode_SetsTemDiffractionAndRestoresOnDispose()
        {
            ompMoq.Instrument.SetupProperty(x => x.Mode, InstrumentMode.STEM);
            var projectionMode = ProjectionMode.Imaging;
            var instrumentModeAtProjectionWrite = InstrumentMode.STEM;
            // The projection mode is backed by a local variable rather than SetupProperty, so the
            // setter callback can also record the instrument mode at each write.
            ompMoq.Projection.Setup(x => x.Mode).Returns(() => projectionMode);
            ompMoq.Projection.SetupSet(x => x.Mode = It.IsAny<ProjectionMode>()).Callback<ProjectionMode>(mode =>
            {
                projectionMode = mode;
                instrumentModeAtProjectionWrite = OmpFactory.Instrument.Mode;
            });

            using (new TemDiffractionMode())
            {
                Assert.AreEqual(InstrumentMode.Tem, OmpFactory.Instrument.Mode);
                Assert.AreEqual(ProjectionMode.Diffraction, OmpFactory.Instrument.Column.Optics.Projection.Mode);
            }

            Assert.AreEqual(InstrumentMode.STEM, OmpFactory.Instrument.Mode);
            Assert.AreEqual(ProjectionMode.Imaging, OmpFactory.Instrument.Column.Optics.Projection.Mode);
            // The last projection write is the restore to Imaging on Dispose, so this check
            // requires the helper to restore the projection mode while the instrument is still in
            // TEM, and only then put the instrument back in STEM; if no write happens, the STEM
            // starting value fails the check.
            Assert.AreEqual(InstrumentMode.Tem, instrumentModeAtProjectionWrite, "the projection mode is restored in TEM");
        }

        /// <summary>
        /// The mock answers only IsRetractable and InsertionState; Retract calls are recorded for
        /// Verify.
        /// </summary>
        private static Mock<IEdxDetector> EdxDetector(bool isRetractable, DetectorInsertionState insertionState)
        {
            var detector = new Mock<IEdxDetector>();
            detector.Setup(x => x.IsRetractable).Returns(isRetractable);
            detector.Setup(x => x.InsertionState).Returns(insertionState);
            return detector;
        }
    }
}
