/*
 * Builds a tree of Moq mocks for an instrument and its subsystems, registers the root with
 * OmpFactory so that code reaching the instrument through the factory sees the mocks, and adds
 * helpers that return preconfigured detectors, acquisition parameters, apertures and modes. The
 * constructor wires each child mock into its parent's property, so a test can reach
 * Instrument.Object.Column.Optics.Illumination and still tune it through the public Illumination
 * field. Static helpers create an OmpMoq and add state such as open valves or repeated SuperX
 * detectors. Instance helpers either stub more of this instance or return fresh mocks that are not
 * registered anywhere. Disposing marks the instrument disposed and passes null to
 * OmpFactory.SetInstrument, so a test should wrap an instance in a using block or dispose it in
 * teardown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.Applications.Common.Omp.Interface.HelperClasses;
using Rendario.Applications.Common.Omp.Interface.OEM;
using Rendario.Common;
using Rendario.SharedObjects;
using Rendario.Types;
using Moq;
using SourceSmokeControllerDriver;
using Rendario.Applications.Common.Types;

namespace Rendario.Applications.Common.TestUtils
{
    /// <summary>
    /// Sets up all needed members of the OmpMoq
    /// </summary>
    public partial class OmpMoq : IDisposable
    {
        #region Members
        /// <summary>Mocked instrument</summary>
        public Mock<IInstrument> Instrument;
        /// <summary>Mocked column</summary>
        public Mock<IColumn> Column;
        /// <summary>Mocked stage</summary>
        public Mock<IStage> Stage;
        /// <summary>Mocked optics</summary>
        public Mock<IOptics> Optics;
        /// <summary>Mocked illumination</summary>
        public Mock<IIllumination> Illumination;
        /// <summary>Mocked projection</summary>
        public Mock<IProjection> Projection;
        /// <summary>Mocked vacuum</summary>
        public Mock<IVacuum> Vacuum;
        /// <summary>Mocked source</summary>
        public Mock<ISource> Source;
        /// <summary>Mocked field emission source</summary>
        public Mock<IFieldEmissionSource> FieldEmissionSource;
        /// <summary>Gun lens returned by the field emission source</summary>
        public GunLens AGunLens;
        /// <summary>Mocked energy filter</summary>
        public Mock<IEnergyFilter> EnergyFilter;
        /// <summary>Mocked detectors</summary>
        public Mock<IDetectors> Detectors;
        /// <summary>Mocked acquisition</summary>
        public Mock<IAcquisition> Acquisition;
        /// <summary>Mocked configuration</summary>
        public Mock<IConfiguration> Configuration;
        /// <summary>Mocked screen</summary>
        public Mock<IScreen> Screen;
        /// <summary>Mocked scan</summary>
        public Mock<IScan> Scan;
        /// <summary>Mocked CMOS protector</summary>
        public Mock<ICmosProtector> CmosProtector;
        /// <summary>Mocked probe corrector</summary>
        public Mock<IProbeCorrector> ProbeCorrector;
        /// <summary>Mocked piezo stage</summary>
        public Mock<IPiezoStage> PiezoStage;
        /// <summary>Mocked autoloader</summary>
        public Mock<IAutoloader> Autoloader;
        /// <summary>Mocked metadata converter helper</summary>
        public Mock<IMetadataConverterHelper> MetadataConverterHelper;
        #endregion

        #region Construction
        /// <summary>
        /// Default constructor. Creates all mocks with the defined behavior
        /// </summary>
        public OmpMoq()
        {
            // The root mock is created first because every other mock hangs off it; all mocks here
            // use Moq's default loose behavior, so any member not set up returns a default value
            // rather than throwing.
            Instrument = new Mock<IInstrument>();

            // Registering before the children are wired does no harm, because setups added
            // afterwards apply to the same Instrument.Object proxy that the factory now holds.
            OmpFactory.SetInstrument(Instrument.Object);

            Column = new Mock<IColumn>();
            // Each pair of lines from here on creates a child mock and makes the parent's getter
            // return its Object, so the public field and the path through the instrument lead to
            // the same proxy, and a setup made through either is seen by both.
            Instrument.Setup(x => x.Column).Returns(Column.Object);

            Stage = new Mock<IStage>();
            Column.Setup(x => x.Stage).Returns(Stage.Object);

            PiezoStage = new Mock<IPiezoStage>();
            // The piezo stage is reached through Stage, not Column, so
            // Instrument.Object.Column.Stage.PiezoStage returns PiezoStage.Object.
            Stage.Setup(x => x.PiezoStage).Returns(PiezoStage.Object);

            Optics = new Mock<IOptics>();
            Column.Setup(x => x.Optics).Returns(Optics.Object);

            Source = new Mock<ISource>();
            Column.Setup(x => x.Source).Returns(Source.Object);

            FieldEmissionSource = new Mock<IFieldEmissionSource>();
            Source.Setup(x => x.FieldEmissionSource).Returns(FieldEmissionSource.Object);

            // A real GunLens, not a mock, is kept in a field so tests can inspect or compare the
            // exact instance that GetGunLens returns; because Returns is given this one value,
            // every call yields the same object.
            AGunLens = new GunLens(3, RendarioSourceType.ColdFEG);
            FieldEmissionSource.Setup(x => x.GetGunLens()).Returns(AGunLens);

            Illumination = new Mock<IIllumination>();
            Optics.Setup(x => x.Illumination).Returns(Illumination.Object);

            Projection = new Mock<IProjection>();
            // Alignments gets a throwaway mock that is not stored in a field; to stub it later,
            // use Mock.Get on Projection.Object.Alignments. Without this setup the loose
            // Projection mock would return Moq's default value for Alignments.
            Projection.Setup(p => p.Alignments).Returns(new Mock<IProjectionAlignments>().Object);
            Optics.Setup(x => x.Projection).Returns(Projection.Object);

            EnergyFilter = new Mock<IEnergyFilter>();
            Optics.Setup(x => x.Energyfilter).Returns(EnergyFilter.Object);

            Vacuum = new Mock<IVacuum>();
            Instrument.Setup(x => x.Vacuum).Returns(Vacuum.Object);

            Detectors = new Mock<IDetectors>();
            Instrument.Setup(x => x.Detectors).Returns(Detectors.Object);

            Acquisition = new Mock<IAcquisition>();
            Instrument.Setup(x => x.Acquisition).Returns(Acquisition.Object);

            Configuration = new Mock<IConfiguration>();
            Instrument.Setup(x => x.Configuration).Returns(Configuration.Object);

            Screen = new Mock<IScreen>();
            Instrument.Setup(x => x.Screen).Returns(Screen.Object);

            Scan = new Mock<IScan>();
            Instrument.Setup(x => x.Scan).Returns(Scan.Object);

            CmosProtector = new Mock<ICmosProtector>();
            Instrument.Setup(x => x.CmosProtector).Returns(CmosProtector.Object);

            ProbeCorrector = new Mock<IProbeCorrector>();
            // The probe corrector hangs off Optics, while the remaining subsystems below sit
            // directly on Instrument.
            Optics.Setup(x => x.ProbeCorrector).Returns(ProbeCorrector.Object);

            Autoloader = new Mock<IAutoloader>();
            Instrument.Setup(x => x.Autoloader).Returns(Autoloader.Object);

            MetadataConverterHelper = new Mock<IMetadataConverterHelper>();
            Instrument.Setup(x => x.MetadataConverterHelper).Returns(MetadataConverterHelper.Object);
        }

        /// <summary>
        ///     Finalizer
        /// </summary>
        /// <remarks>
        ///     Do not provide destructors in types derived from this class.
        ///     See the Dispose() implementation for more details.
        /// </remarks>
        ~OmpMoq()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Marks the mocked instrument of the given OmpMoq as disposed
        /// </summary>
        /// <param name="ompMoq"></param>
        public static void DisposeOmpMoq(OmpMoq ompMoq)
        {
            // A later Setup replaces an earlier one for the same member, so after this call
            // IsDisposed reads true for every holder of the proxy. The factory registration is not
            // touched here; Dispose clears it separately.
            ompMoq.Instrument.Setup(x => x.IsDisposed).Returns(true);
        }

        /// <summary>
        ///     Creates a mocked microscope with open column valves and high voltage on
        /// </summary>
        /// <returns>The mock instrument object</returns>
        public static OmpMoq CreateOperationalMicroscope()
        {
            // The new instance registers itself with OmpFactory in its constructor, so the
            // operational state set below is what factory callers see.
            OmpMoq ompMoq = new OmpMoq();

            // Open column valves and high voltage on are the only two settings that differ from a
            // plain OmpMoq; every other member keeps the constructor's wiring or loose defaults.
            ompMoq.Vacuum.Setup(x => x.ColumnValvesState).Returns(ValveState.Open);
            ompMoq.Source.Setup(x => x.HVState).Returns(HighVoltageState.On);

            return ompMoq;
        }

        /// <summary>
        /// Replaces the instrument in the OMP Factory with a new default mock
        /// </summary>
        /// <returns></returns>
        public static IDisposable ReplaceInstrumentWithMock()
        {
            // The result is returned only as IDisposable. The constructor's registration is the
            // replacement, and disposing the result clears it again; callers who need the mock
            // fields should construct OmpMoq directly.
            return new OmpMoq();
        }

        /// <summary>
        /// Create a new mock object and replaces the mocked instrument in the OMP Factory with this object
        /// </summary>
        /// <param name="nrSuperXDetectors">Number of mocked super x detectors to be part of the set of eds detectors</param>
        /// <returns></returns>
        public static IDisposable CreateOmpMockAndReplaceInstrumentWithMockedInstrument(int nrSuperXDetectors = 1)
        {
            OmpMoq mockedInstrument = new OmpMoq();

            // Enumerable.Repeat repeats one reference, so every entry is the same ISuperXDetector
            // proxy. With 3 the list holds three references to one object, with 0 it is empty, and
            // a negative count makes Enumerable.Repeat throw ArgumentOutOfRangeException. Cast
            // types each entry as IEdxDetector, and ToList materialises the result.
            IList<IEdxDetector> edxDetectors = Enumerable.Repeat(new Mock<ISuperXDetector>().Object, nrSuperXDetectors).Cast<IEdxDetector>().ToList();

            // The same list instance is returned on every read of EdxDetectors.
            mockedInstrument.Detectors.Setup(x => x.EdxDetectors).Returns(edxDetectors);

            return mockedInstrument;
        }

        /// <summary>
        /// Stubs the mocked superx to include a given exposure time. Exposure time is the first element in the
        /// ISuperXDetector.ShapingTimes array
        /// </summary>
        /// <param name="shapingTime"></param>
        public static void StubSuperXDetector(double shapingTime = 5.97382e-06)
        {
            // Detectors are read from whatever instrument OmpFactory currently holds, not from a
            // particular OmpMoq. An OmpMoq whose detectors include a Moq-created SuperX detector,
            // such as one from CreateOmpMockAndReplaceInstrumentWithMockedInstrument, must
            // therefore be registered before this call.
            IList<ISuperXDetector> superXDetectors = SuperXSupport.SuperXDetectors(OmpFactory.Instrument.Detectors);
            double[] shapingTimes = { shapingTime };

            // Mock.Get recovers the mock behind an object created by Moq. When the detectors came
            // from CreateOmpMockAndReplaceInstrumentWithMockedInstrument they all share one proxy,
            // so this stub shows on every entry.
            Mock<ISuperXDetector> mockedSuperXDetector = Mock.Get(superXDetectors.FirstOrDefault());
            // ShapingTimes returns a one-element array holding shapingTime. The same array
            // instance comes back on each read, so a caller that writes into it changes what later
            // reads see.
            mockedSuperXDetector.Setup(p => p.ShapingTimes).Returns(shapingTimes);
        }
        #endregion

        #region Instrument property setup
        /// <summary>
        /// Change this mock to an EnergyFilter device
        /// </summary>
        public void ActivateEnergyFilterOmpMock()
        {
            // SetupProperty turns a property into stored state: a set is remembered and the next
            // get returns it, starting from the type's default. Only these tracked properties, the
            // range getters and Name are stubbed; other filter members keep loose defaults.
            EnergyFilter.SetupProperty(x => x.PrismEnergyShift);
            // The range methods give prism energy shift -10000 to 10000, high tension offset -50
            // to 3000 and slit width 0 to 12. The tracked properties are not clamped to them:
            // setting PrismEnergyShift to 20000 stores 20000 and reads it back unchanged.
            EnergyFilter.Setup(x => x.GetPrismEnergyShiftRange()).Returns(new RangeData<double>(-10000.0, 10000.0));
            EnergyFilter.SetupProperty(x => x.AdjustVoltage);
            EnergyFilter.SetupProperty(x => x.DriftTubeVoltage);
            EnergyFilter.SetupProperty(x => x.HighTensionOffset);
            EnergyFilter.Setup(x => x.GetHighTensionOffsetRange()).Returns(new RangeData<double>(-50.0, 3000.0));
            EnergyFilter.SetupProperty(x => x.SlitWidth);
            EnergyFilter.Setup(x => x.GetSlitWidthRange()).Returns(new RangeData<double>(0.0, 12.0));
            EnergyFilter.Setup(x => x.Name).Returns("Quantum");
            EnergyFilter.SetupProperty(x => x.Mode);
        }
        #endregion

        #region Detector mocks
        /// <summary>
        /// Create an object that holds the camera acquisition parameters
        /// </summary>
        /// <returns></returns>
        public ICameraAcqParams GetCameraAcqParamsMock()
        {
            // The supported binnings list holds a real Resolution(1, 1). This is a different
            // object from the binning mock below, so a reference comparison between them fails
            // even though both read 1 by 1.
            var binnings = new List<IResolution> {new Resolution(1, 1)};

            Mock<IResolution> binning = new Mock<IResolution>();
            // X and Y are tracked with an initial value of 1, so tests can change the binning and
            // read it back.
            binning.SetupProperty(x => x.X, 1);
            binning.SetupProperty(x => x.Y, 1);

            Mock<ICameraReadoutParams> readout = new Mock<ICameraReadoutParams>();
            // MaxArea is a fixed 2048 by 2048 rectangle at the origin, while Area is tracked and
            // starts as the 1024 by 1024 top-left quarter. Nothing keeps Area inside MaxArea if a
            // test sets it.
            readout.Setup(x => x.MaxArea).Returns(new Rectangle(0, 0, 2048, 2048));
            readout.Setup(x => x.Binning).Returns(binning.Object);
            readout.SetupProperty(x => x.Area, new Rectangle(0, 0, 1024, 1024));
            readout.Setup(x => x.SupportedBinnings).Returns(binnings);

            Mock<ICameraShutteringParams> shuttering = new Mock<ICameraShutteringParams>();
            // Shutter mode starts as electronic and exposure time as 0.0; both are tracked.
            shuttering.SetupProperty(x => x.ShutteringMode, ShutteringMode.Electronic);

            Mock<ICameraExposureParams> exposure = new Mock<ICameraExposureParams>();
            exposure.SetupProperty(x => x.ExposureTime, 0.0);

            // Every call builds new mocks, so two results never share tracked state: setting Area
            // on one leaves the other at 1024 by 1024.
            Mock<ICameraAcqParams> cameraAcqParams = new Mock<ICameraAcqParams>();
            cameraAcqParams.Setup(x => x.Shuttering).Returns(shuttering.Object);
            cameraAcqParams.Setup(x => x.Readout).Returns(readout.Object);
            cameraAcqParams.Setup(x => x.Exposure).Returns(exposure.Object);

            return cameraAcqParams.Object;
        }

        /// <summary>
        /// Create an object that holds the direct detection camera acquisition parameters
        /// </summary>
        /// <returns></returns>
        public ICameraAcqParams GetDirectDetectionCameraAcqParamsMock()
        {
            // This has the same shape as the general camera parameters but a 4096 by 4096 MaxArea
            // and an Area that starts equal to it. SupportedBinnings is not set up, so it falls
            // back to the loose default.
            Mock<IResolution> binning = new Mock<IResolution>();
            binning.SetupProperty(x => x.X, 1);
            binning.SetupProperty(x => x.Y, 1);

            Mock<ICameraReadoutParams> readout = new Mock<ICameraReadoutParams>();
            readout.Setup(x => x.MaxArea).Returns(new Rectangle(0, 0, 4096, 4096));
            readout.Setup(x => x.Binning).Returns(binning.Object);
            readout.SetupProperty(x => x.Area, new Rectangle(0, 0, 4096, 4096));

            Mock<ICameraShutteringParams> shuttering = new Mock<ICameraShutteringParams>();
            shuttering.SetupProperty(x => x.ShutteringMode, ShutteringMode.Electronic);

            Mock<ICameraExposureParams> exposure = new Mock<ICameraExposureParams>();
            exposure.SetupProperty(x => x.ExposureTime, 0.0);

            // The mock uses ITestableFractionatingAndDirectDetectionAcqParams, which exposes both
            // the standard parameter members and FractionationType, so one object carries all of
            // them; it is returned as ICameraAcqParams.
            Mock<ITestableFractionatingAndDirectDetectionAcqParams> cameraAcqParams = new Mock<ITestableFractionatingAndDirectDetectionAcqParams>();
            cameraAcqParams.Setup(x => x.Shuttering).Returns(shuttering.Object);
            cameraAcqParams.Setup(x => x.Readout).Returns(readout.Object);
            cameraAcqParams.Setup(x => x.Exposure).Returns(exposure.Object);

            Mock<IFractionationType> fractionationType = new Mock<IFractionationType>();
            // Enabled is fixed at true with Returns and is not tracked with SetupProperty.
            fractionationType.Setup(x => x.Enabled).Returns(true);

            cameraAcqParams.Setup(x => x.FractionationType).Returns(fractionationType.Object);

            return cameraAcqParams.Object;
        }

        /// <summary>
        /// Create an object that holds the Falcon EC acquisition parameters
        /// </summary>
        /// <returns></returns>
        IFalconAcqParams GetFalconECCameraAcqParamsMock()
        {
            // Having no access modifier, this method is private. It backs the two detector mocks
            // that return IFalconECCameraDetector and also GetFalconECCameraSettingMock. It builds
            // the same 4096-square readout, electronic shutter, zero exposure and enabled
            // fractionation as the direct detection builder, typed as IFalconAcqParams.
            Mock<IResolution> binning = new Mock<IResolution>();
            binning.SetupProperty(x => x.X, 1);
            binning.SetupProperty(x => x.Y, 1);

            Mock<ICameraReadoutParams> readout = new Mock<ICameraReadoutParams>();
            readout.Setup(x => x.MaxArea).Returns(new Rectangle(0, 0, 4096, 4096));
            readout.Setup(x => x.Binning).Returns(binning.Object);
            readout.SetupProperty(x => x.Area, new Rectangle(0, 0, 4096, 4096));

            Mock<ICameraShutteringParams> shuttering = new Mock<ICameraShutteringParams>();
            shuttering.SetupProperty(x => x.ShutteringMode, ShutteringMode.Electronic);

            Mock<ICameraExposureParams> exposure = new Mock<ICameraExposureParams>();
            exposure.SetupProperty(x => x.ExposureTime, 0.0);

            Mock<IFalconAcqParams> falconECAcqParams = new Mock<IFalconAcqParams>();
            falconECAcqParams.Setup(x => x.Shuttering).Returns(shuttering.Object);
            falconECAcqParams.Setup(x => x.Readout).Returns(readout.Object);
            falconECAcqParams.Setup(x => x.Exposure).Returns(exposure.Object);

            Mock<IFractionationType> fractionationType = new Mock<IFractionationType>();
            fractionationType.Setup(x => x.Enabled).Returns(true);

            falconECAcqParams.Setup(x => x.FractionationType).Returns(fractionationType.Object);
            
            return falconECAcqParams.Object;
        }

        /// <summary>
        /// Create a FluCam detector mock object
        /// </summary>
        /// <returns></returns>
        public IFluCamCameraDetector GetFluCamMock()
        {
            // Only Name is stubbed; every other detector member keeps the loose default.
            Mock<IFluCamCameraDetector> mock = new Mock<IFluCamCameraDetector>();
            mock.Setup(x => x.Name).Returns("flucam");

            return mock.Object;
        }

        /// <summary>
        /// Returns a camera acquisition parameter object, joining the corresponding camera detector with the corresponding implementation of acquisition params
        /// </summary>
        /// <returns></returns>
        public ICetaAcqParams GetCetaAcqParamsMock()
        {
            // This uses the same 4096-square readout, electronic shutter and zero exposure as the
            // direct detection parameters.
            Mock<IResolution> binning = new Mock<IResolution>();
            binning.SetupProperty(x => x.X, 1);
            binning.SetupProperty(x => x.Y, 1);

            Mock<ICameraReadoutParams> readout = new Mock<ICameraReadoutParams>();
            readout.Setup(x => x.MaxArea).Returns(new Rectangle(0, 0, 4096, 4096));
            readout.Setup(x => x.Binning).Returns(binning.Object);
            readout.SetupProperty(x => x.Area, new Rectangle(0, 0, 4096, 4096));

            Mock<ICameraShutteringParams> shuttering = new Mock<ICameraShutteringParams>();
            shuttering.SetupProperty(x => x.ShutteringMode, ShutteringMode.Electronic);

            Mock<ICameraExposureParams> exposure = new Mock<ICameraExposureParams>();
            exposure.SetupProperty(x => x.ExposureTime, 0.0);

            // No fractionation type is set up for the Ceta parameters.
            Mock<ICetaAcqParams> cetaAcqParams = new Mock<ICetaAcqParams>();
            cetaAcqParams.Setup(x => x.Shuttering).Returns(shuttering.Object);
            cetaAcqParams.Setup(x => x.Readout).Returns(readout.Object);
            cetaAcqParams.Setup(x => x.Exposure).Returns(exposure.Object);

            return cetaAcqParams.Object;
        }

        /// <summary>
        /// Returns a Valid ICameraDetector mock object
        /// </summary>
        /// <returns></returns>
        public ICameraDetector GetCameraDetectorMock()
        {
            Mock<ICameraDetector> detector = new Mock<ICameraDetector>();

            // GetCameraAcqParamsMock runs once here, and Returns holds that one result. Every
            // GetDefaultAcqParams call therefore yields the same object, and a change to its
            // tracked Area or ExposureTime is seen by later calls on this detector.
            detector.Setup(x => x.GetDefaultAcqParams()).Returns(GetCameraAcqParamsMock());

            Mock<ICameraProperties> cameraProperties = new Mock<ICameraProperties>();
            // This detector is dose sensitive, insertable, reported as inserted at the SEMCamera
            // location, and has a fixed Name string. Its default parameters are the 2048-square
            // general ones, not those from GetCetaAcqParamsMock.
            cameraProperties.Setup(x => x.DoseSensitive).Returns(true);
            cameraProperties.Setup(x => x.Insertable).Returns(true);

            detector.Setup(x => x.Properties).Returns(cameraProperties.Object);

            detector.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);

            detector.Setup(x => x.Location).Returns(CameraLocation.SEMCamera);

            detector.Setup(x => x.Name).Returns("Ceta");

            return detector.Object;
        }

        /// <summary>
        /// Returns a Valid ICameraDetector mock object
        /// </summary>
        /// <returns></returns>
        public ICetaCameraDetector GetCetaCameraDetectorMock()
        {
            // Unlike GetCameraDetectorMock, this sets up no Properties, so Properties returns the
            // loose default. Its default parameters are the 4096-square ones from
            // GetCetaAcqParamsMock, built once and shared by every call on this detector.
            Mock<ICetaCameraDetector> detector = new Mock<ICetaCameraDetector>();

            detector.Setup(x => x.GetDefaultAcqParams()).Returns(GetCetaAcqParamsMock());

            detector.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);

            detector.Setup(x => x.Location).Returns(CameraLocation.SEMCamera);

            detector.Setup(x => x.Name).Returns("BM-Ceta");

            return detector.Object;
        }

        /// <summary>
        /// Returns a Valid IBioQuantumCameraDetector mock object
        /// </summary>
        /// <returns></returns>
        public IBioQuantumCameraDetector GetBioQuantumCameraDetectorMock()
        {
            // Only Insertable is set; DoseSensitive is left unset and so reads false from the
            // loose mock.
            Mock<ICameraProperties> cameraProperties = new Mock<ICameraProperties>();
            cameraProperties.Setup(x => x.Insertable).Returns(true);

            Mock<IBioQuantumCameraDetector> detector = new Mock<IBioQuantumCameraDetector>();

            // Default parameters come from the direct detection builder, so fractionation reads as
            // enabled; the insertion delay is a fixed 10.0.
            detector.Setup(x => x.GetDefaultAcqParams()).Returns(GetDirectDetectionCameraAcqParamsMock());

            detector.Setup(x => x.Properties).Returns(cameraProperties.Object);

            detector.Setup(x => x.InsertionDelay).Returns(10.0);

            detector.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);

            detector.Setup(x => x.Location).Returns(CameraLocation.SEMCamera);

            detector.Setup(x => x.Name).Returns("BM-BioQuantum");

            return detector.Object;
        }

        /// <summary>
        /// Returns a Valid IFalconECCameraDetector mock object
        /// </summary>
        /// <returns></returns>
        public IFalconECCameraDetector GetFalconECCameraDetectorMock()
        {
            // Both Insertable and DoseSensitive are set, unlike GetBioQuantumCameraDetectorMock,
            // which sets only Insertable.
            Mock<ICameraProperties> cameraProperties = new Mock<ICameraProperties>();
            cameraProperties.Setup(x => x.Insertable).Returns(true);
            cameraProperties.Setup(x => x.DoseSensitive).Returns(true);

            Mock<IFalconECCameraDetector> detector = new Mock<IFalconECCameraDetector>();

            // The private builder above supplies the default parameters, built once for this
            // detector.
            detector.Setup(x => x.GetDefaultAcqParams()).Returns(GetFalconECCameraAcqParamsMock());

            detector.Setup(x => x.Properties).Returns(cameraProperties.Object);

            detector.Setup(x => x.InsertionDelay).Returns(10.0);

            detector.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            // Varidistant fractionation support is stubbed true, matching the enabled
            // fractionation in the default parameters.
            detector.Setup(x => x.SupportsVaridistantFractionation).Returns(true);

            detector.Setup(x => x.Location).Returns(CameraLocation.SEMCamera);

            detector.Setup(x => x.Name).Returns("BM-Falcon");

            return detector.Object;
        }

        /// <summary>
        /// Returns a Valid IFalconECCameraDetector mock object
        /// </summary>
        /// <returns></returns>
        public IFalconECCameraDetector GetDragonFlyCameraDetectorMock()
        {
            // This is identical to GetFalconECCameraDetectorMock except for Location, which is
            // SEEComCamera instead of SEMCamera, and Name. Tests that must tell the two apart have
            // only those two members to go on.
            Mock<ICameraProperties> cameraProperties = new Mock<ICameraProperties>();
            cameraProperties.Setup(x => x.Insertable).Returns(true);
            cameraProperties.Setup(x => x.DoseSensitive).Returns(true);

            Mock<IFalconECCameraDetector> detector = new Mock<IFalconECCameraDetector>();

            detector.Setup(x => x.GetDefaultAcqParams()).Returns(GetFalconECCameraAcqParamsMock());

            detector.Setup(x => x.Properties).Returns(cameraProperties.Object);

            detector.Setup(x => x.InsertionDelay).Returns(10.0);

            detector.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            detector.Setup(x => x.SupportsVaridistantFractionation).Returns(true);

            detector.Setup(x => x.Location).Returns(CameraLocation.SEEComCamera);

            detector.Setup(x => x.Name).Returns("EF-Falcon");

            return detector.Object;
        }

        /// <summary>
        /// Returns a valid Camera setting object to be used in unit testing
        /// </summary>
        /// <returns></returns>
        public CameraSetting GetCameraSettingMock()
        {
            // Detector and parameters come from separate calls, so the CameraSetting holds a
            // parameter object distinct from the detector's GetDefaultAcqParams result, and
            // changing one does not change the other.
            ICameraDetector cameraDetector = GetCameraDetectorMock();
            ICameraAcqParams cameraAcqParams = GetCameraAcqParamsMock();

            return new CameraSetting(cameraDetector, cameraAcqParams);
        }

        /// <summary>
        /// Returns a valid Camera setting object to be used in unit testing for a Ceta camera
        /// </summary>
        /// <returns></returns>
        public CameraSetting GetCetaCameraSettingMock()
        {
            ICameraDetector cameraDetector = GetCetaCameraDetectorMock();
            // The detector from GetCetaCameraDetectorMock is paired with the general 2048-square
            // parameters, not with the 4096-square ones its own GetDefaultAcqParams returns.
            ICameraAcqParams cameraAcqParams = GetCameraAcqParamsMock();

            return new CameraSetting(cameraDetector, cameraAcqParams);
        }

        /// <summary>
        /// Returns a valid Camera setting object to be used in unit testing for a Falcon EC camera
        /// </summary>
        /// <returns></returns>
        public CameraSetting GetFalconECCameraSettingMock()
        {
            ICameraDetector cameraDetector = GetFalconECCameraDetectorMock();
            // Both parts come from the same private builder family, but again as separate
            // instances.
            IFalconAcqParams cameraAcqParams = GetFalconECCameraAcqParamsMock();

            return new CameraSetting(cameraDetector, cameraAcqParams);
        }
        #endregion

        #region Aperture mocks
        /// <summary>
        /// Create a list of aperture mechanism mocks
        /// </summary>
        /// <returns></returns>
        public List<IApertureMechanism> GetApertureMechanismMock()
        {
            // Four apertures with diameters 20, 50, 70 and 100 are built first, followed by four
            // mechanisms that each offer all of them.
            Mock<IAperture> aperture1Mock = new Mock<IAperture>();
            Mock<IAperture> aperture2Mock = new Mock<IAperture>();
            Mock<IAperture> aperture3Mock = new Mock<IAperture>();
            Mock<IAperture> aperture4Mock = new Mock<IAperture>();

            aperture1Mock.Setup(x => x.Name).Returns("20");
            aperture1Mock.Setup(x => x.Diameter).Returns(20);
            aperture2Mock.Setup(x => x.Name).Returns("50");
            aperture2Mock.Setup(x => x.Diameter).Returns(50);
            aperture3Mock.Setup(x => x.Name).Returns("70");
            aperture3Mock.Setup(x => x.Diameter).Returns(70);
            aperture4Mock.Setup(x => x.Name).Returns("100");
            aperture4Mock.Setup(x => x.Diameter).Returns(100);

            // This one list is shared by all four mechanisms. Each aperture's name is its diameter
            // as text: 20, 50, 70 and 100.
            List<IAperture> apertures = new List<IAperture> { aperture1Mock.Object, aperture2Mock.Object, aperture3Mock.Object, aperture4Mock.Object };

            Mock<IApertureMechanism> apertureMechanism1Mock = new Mock<IApertureMechanism>();
            Mock<IApertureMechanism> apertureMechanism2Mock = new Mock<IApertureMechanism>();
            Mock<IApertureMechanism> apertureMechanism3Mock = new Mock<IApertureMechanism>();
            Mock<IApertureMechanism> apertureMechanism4Mock = new Mock<IApertureMechanism>();

            // Every mechanism reports aperture1Mock, the 20 aperture, as selected. These are fixed
            // Returns setups, so no call on the loose mock changes SelectedAperture.
            apertureMechanism1Mock.Setup(x => x.Id).Returns(ApertureMechanismId.C1);
            apertureMechanism1Mock.Setup(x => x.Type).Returns(ApertureMechanismType.Bidirectional);
            apertureMechanism1Mock.Setup(x => x.IsRetractable).Returns(true);
            apertureMechanism1Mock.Setup(x => x.Apertures).Returns(apertures);
            apertureMechanism1Mock.Setup(x => x.SelectedAperture).Returns(aperture1Mock.Object);

            apertureMechanism2Mock.Setup(x => x.Id).Returns(ApertureMechanismId.C2);
            apertureMechanism2Mock.Setup(x => x.Type).Returns(ApertureMechanismType.Unidirectional);
            apertureMechanism2Mock.Setup(x => x.IsRetractable).Returns(false);
            apertureMechanism2Mock.Setup(x => x.Apertures).Returns(apertures);
            apertureMechanism2Mock.Setup(x => x.SelectedAperture).Returns(aperture1Mock.Object);

            apertureMechanism3Mock.Setup(x => x.Id).Returns(ApertureMechanismId.OL);
            apertureMechanism3Mock.Setup(x => x.Type).Returns(ApertureMechanismType.Bidirectional);
            apertureMechanism3Mock.Setup(x => x.IsRetractable).Returns(true);
            apertureMechanism3Mock.Setup(x => x.Apertures).Returns(apertures);
            apertureMechanism3Mock.Setup(x => x.SelectedAperture).Returns(aperture1Mock.Object);

            // SAPD gets no IsRetractable setup, so it reads false, like C2; C2 is also the only
            // unidirectional mechanism.
            apertureMechanism4Mock.Setup(x => x.Id).Returns(ApertureMechanismId.SAPD);
            apertureMechanism4Mock.Setup(x => x.Type).Returns(ApertureMechanismType.Bidirectional);
            apertureMechanism4Mock.Setup(x => x.Apertures).Returns(apertures);
            apertureMechanism4Mock.Setup(x => x.SelectedAperture).Returns(aperture1Mock.Object);

            // The list order is C1, OL, SAPD, C2, not creation order, so code that indexes into it
            // finds OL at index 1 and C2 at index 3.
            List<IApertureMechanism> apertureMechanisms = new List<IApertureMechanism>
                {apertureMechanism1Mock.Object, apertureMechanism3Mock.Object, apertureMechanism4Mock.Object, apertureMechanism2Mock.Object};

            return apertureMechanisms;
        }
        #endregion

        #region BF Stem
        /// <summary>
        /// Get a mocked set of stem detectors
        /// </summary>
        /// <returns></returns>
        public List<IStemDetector> GetStemDetectorsMock()
        {
            // Six detectors are built, all of type Stem, retractable, inserted and with gain and
            // offset ranges of 0 to 1; they differ only in Name and Id.
            Mock<IStemDetector> haadfOmpMock = new Mock<IStemDetector>();

            haadfOmpMock.Setup(x => x.Name).Returns("haadf");
            haadfOmpMock.Setup(x => x.IsRetractable).Returns(true);
            haadfOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            haadfOmpMock.Setup(x => x.Id).Returns(Detector.STEM2Plus);
            haadfOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            haadfOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            haadfOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            Mock<IStemDetector> bfStemOmpMock = new Mock<IStemDetector>();

            bfStemOmpMock.Setup(x => x.Name).Returns("bf");
            bfStemOmpMock.Setup(x => x.IsRetractable).Returns(true);
            bfStemOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            bfStemOmpMock.Setup(x => x.Id).Returns(Detector.STEM3Bf);
            bfStemOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            bfStemOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            bfStemOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            Mock<IStemDetector> stemSegmentOmpMock = new Mock<IStemDetector>();

            stemSegmentOmpMock.Setup(x => x.Name).Returns("bf-s");
            stemSegmentOmpMock.Setup(x => x.IsRetractable).Returns(true);
            stemSegmentOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            stemSegmentOmpMock.Setup(x => x.Id).Returns(Detector.STEMBFS);
            stemSegmentOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            stemSegmentOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            stemSegmentOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            Mock<IStemDetector> df2StemOmpMock = new Mock<IStemDetector>();

            df2StemOmpMock.Setup(x => x.Name).Returns("df2");
            df2StemOmpMock.Setup(x => x.IsRetractable).Returns(true);
            df2StemOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            df2StemOmpMock.Setup(x => x.Id).Returns(Detector.STEM4DfInner);
            df2StemOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            df2StemOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            df2StemOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            Mock<IStemDetector> df4StemOmpMock = new Mock<IStemDetector>();

            df4StemOmpMock.Setup(x => x.Name).Returns("df4");
            df4StemOmpMock.Setup(x => x.IsRetractable).Returns(true);
            df4StemOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            df4StemOmpMock.Setup(x => x.Id).Returns(Detector.STEM5DfOuter);
            df4StemOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            df4StemOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            df4StemOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            Mock<IStemDetector> df4SegmentOmpMock = new Mock<IStemDetector>();

            df4SegmentOmpMock.Setup(x => x.Name).Returns("df-s");
            df4SegmentOmpMock.Setup(x => x.IsRetractable).Returns(true);
            df4SegmentOmpMock.Setup(x => x.Type).Returns(DetectorType.Stem);
            df4SegmentOmpMock.Setup(x => x.Id).Returns(Detector.STEMDFS);
            df4SegmentOmpMock.Setup(x => x.InsertionState).Returns(DetectorInsertionState.Inserted);
            df4SegmentOmpMock.Setup(x => x.GetGainRange()).Returns(new RangeData<double>(0, 1));
            df4SegmentOmpMock.Setup(x => x.GetOffsetRange()).Returns(new RangeData<double>(0, 1));

            // The list runs haadf, bf, bf-s, df2, df4, df-s, and each call builds a new list from
            // new mocks.
            List<IStemDetector> ompBfStemDetectors = new List<IStemDetector>
                                                         {
                                                             haadfOmpMock.Object,
                                                             bfStemOmpMock.Object,
                                                             stemSegmentOmpMock.Object,
                                                             df2StemOmpMock.Object,
                                                             df4StemOmpMock.Object,
                                                             df4SegmentOmpMock.Object
                                                         };

            return ompBfStemDetectors;
        }
        #endregion

        #region Helper functions for each part of the mock
        /// <summary>
        /// stubs the method to be a Titan
        /// </summary>
        public void FakeTitan()
        {
            // The product family is stubbed through the property path from the instrument rather
            // than directly on the Configuration field.
            Instrument.Setup(x => x.Configuration.ProductFamily).Returns(MicroscopeType.Titan);
        }

        /// <summary>
        /// Stubs the methods to be in Stem mode
        /// </summary>
        public void FakeStemMode()
        {
            // Five members change together so that the instrument, projection and illumination
            // agree: the instrument and projection modes are STEM, the optical mode is nano, the
            // probe mode is nanoprobe and the illumination mode is STEM. A test that needs only
            // part of this state must set members individually.
            Instrument.Setup(x => x.Mode).Returns(InstrumentMode.STEM);
            Projection.Setup(x => x.OpticalMode).Returns(OpticalMode.Nano);
            Projection.Setup(x => x.Mode).Returns(ProjectionMode.STEM);

            Illumination.Setup(x => x.ProbeMode).Returns(ProbeMode.NANOPROBE);
            // The enum is written with its full namespace so that it resolves to the
            // IlluminationMode from the Omp interface namespace.
            Illumination.Setup(x => x.IlluminationMode).Returns(Rendario.Applications.Common.Omp.Interface.IlluminationMode.STEM);
        }

        /// <summary>
        /// Stubs the acquisition to return a mocked fluCam detector
        /// </summary>
        public void FakeFluCamDetectors()
        {
            // Each call creates a fresh detector mock, and a repeated setup of FindFluCam replaces
            // the earlier one.
            IFluCamCameraDetector fluCamMock = GetFluCamMock();

            // The recursive setup goes through Instrument.Acquisition rather than the Acquisition
            // field.
            Instrument.Setup(x => x.Acquisition.FindFluCam()).Returns(fluCamMock);
        }
        #endregion

        #region IDisposable
        /// <summary>
        ///     Clean up all resources being used.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) does the cleanup. SuppressFinalize then stops the finalizer, which
            // would only call Dispose(false).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, this marks the instrument disposed and then clears the factory.
        /// With false, as from the finalizer, it does nothing, so an undisposed OmpMoq stays
        /// registered. There is no guard flag, so a second Dispose repeats both steps.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeOmpMoq(this);
                // Null is passed no matter which OmpMoq registered last, so disposing an older
                // instance after a newer one was created also replaces the newer registration with
                // null.
                OmpFactory.SetInstrument(null);
            }
        }
        #endregion
    }
}
