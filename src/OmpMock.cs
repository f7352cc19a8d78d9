/*
 * Builds a tree of Rhino Mocks test doubles for the microscope control interfaces and registers
 * its root instrument with OmpFactory, so code under test that reads the instrument from there
 * walks into mocks instead of hardware. The constructor wires the shared graph: the instrument
 * leads to the column, stage, optics, source, vacuum, detectors, acquisition and the other
 * subsystems, each exposed through a public field so tests can add their own stubs. Optional setup
 * methods then layer state on top, such as stored optics values, energy filter ranges, STEM mode
 * expectations or queued camera acquisitions. Factory methods hand out fresh camera, aperture and
 * STEM detector mocks. Disposing marks the instrument as disposed and clears OmpFactory, so
 * construction and disposal should bracket each test, for example in a using block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.Applications.Common.Omp.Interface.Interface;
using Rendario.Applications.Common.Types;
using Rendario.Imaging;
using Rendario.SharedObjects;
using Rhino.Mocks;
using SourceSmokeControllerDriver;
using static Rendario.Applications.Common.Omp.Interface.HelperClasses.SuperXSupport;

namespace Rendario.Applications.Common.TestUtils
{
    public partial class OmpMock : IDisposable
    {
        /// <summary>
        /// Root mock that the constructor registers with OmpFactory. Every other field is reachable
        /// from it through stubbed getters; for example, Instrument.Column.Optics returns the
        /// Optics field.
        /// </summary>
        public IInstrument Instrument;
        public IColumn Column;
        public IStage Stage;
        public IOptics Optics;
        public IIllumination Illumination;
        public IProjection Projection;
        public IVacuum Vacuum;
        /// <summary>
        /// Column.Source returns this mock, and its FieldEmissionSource getter returns the field
        /// below.
        /// </summary>
        public ISource Source;
        public IFieldEmissionSource FieldEmissionSource;
        /// <summary>
        /// A real GunLens object, not a mock. FieldEmissionSource.GetGunLens() returns this same
        /// instance on every call.
        /// </summary>
        public GunLens AGunLens;
        /// <summary>
        /// Reached as Instrument.Column.Optics.Energyfilter. ActivateEnergyFilterOmpMock adds its
        /// stored values and ranges.
        /// </summary>
        public IEnergyFilter EnergyFilter;
        public IDetectors Detectors;
        public IAcquisition Acquisition;
        public IConfiguration Configuration;
        public IScreen Screen;
        public IScan Scan;
        public ICmosProtector CmosProtector;
        public IProbeCorrector ProbeCorrector;
        public IPiezoStage PiezoStage;
        /// <summary>
        /// Besides being returned by Instrument.MetadataConverterHelper, this mock is passed into
        /// the RawImageResult copies that FakeSingleCameraAcquisition builds.
        /// </summary>
        public IMetadataConverterHelper MetadataConverterHelper;

        /// <summary>
        /// Mocks come from GenerateMock, so any member without a stub returns its type's default
        /// instead of throwing. The stubs below decide which child object each getter hands back.
        /// Without them, chains such as Instrument.Column.Stage would not reach the field mocks.
        /// </summary>
        public OmpMock()
        {
            Instrument = MockRepository.GenerateMock<IInstrument>();
            // Registering right after the root is created is enough, because the child stubs are
            // added to this same object. By the time the constructor returns, code that fetches
            // the instrument through OmpFactory sees the whole graph.
            OmpFactory.SetInstrument(Instrument);

            Column = MockRepository.GenerateMock<IColumn>();
            Instrument.Stub(x => x.Column).Return(Column);

            Stage = MockRepository.GenerateMock<IStage>();
            Column.Stub(x => x.Stage).Return(Stage);

            PiezoStage = MockRepository.GenerateMock<IPiezoStage>();
            Stage.Stub(x => x.PiezoStage).Return(PiezoStage);

            Optics = MockRepository.GenerateMock<IOptics>();
            Column.Stub(x => x.Optics).Return(Optics);

            Source = MockRepository.GenerateMock<ISource>();

            FieldEmissionSource = MockRepository.GenerateMock<IFieldEmissionSource>();
            Source.Stub(x => x.FieldEmissionSource).Return(FieldEmissionSource);

            AGunLens = new GunLens(3, RendarioSourceType.ColdFEG);
            FieldEmissionSource.Stub(x => x.GetGunLens()).Return(AGunLens);

            Column.Stub(x => x.Source).Return(Source);

            Illumination = MockRepository.GenerateMock<IIllumination>();
            Optics.Stub(x => x.Illumination).Return(Illumination);

            Projection = MockRepository.GenerateMock<IProjection>();
            // Repeat.Any keeps this stub live for every call. The alignments mock is created once
            // here, so each read of Alignments returns the same instance.
            Projection.Stub(p => p.Alignments).Repeat.Any().Return(MockRepository.GenerateMock<IProjectionAlignments>());
            Optics.Stub(x => x.Projection).Return(Projection);

            EnergyFilter = MockRepository.GenerateMock<IEnergyFilter>();
            Optics.Stub(x => x.Energyfilter).Return(EnergyFilter);

            Vacuum = MockRepository.GenerateMock<IVacuum>();
            Instrument.Stub(x => x.Vacuum).Return(Vacuum);

            Detectors = MockRepository.GenerateMock<IDetectors>();
            Instrument.Stub(x => x.Detectors).Return(Detectors);

            Acquisition = MockRepository.GenerateMock<IAcquisition>();
            Instrument.Stub(x => x.Acquisition).Return(Acquisition);

            Configuration = MockRepository.GenerateMock<IConfiguration>();
            Instrument.Stub(x => x.Configuration).Return(Configuration);

            Screen = MockRepository.GenerateMock<IScreen>();
            Instrument.Stub(x => x.Screen).Return(Screen);

            Scan = MockRepository.GenerateMock<IScan>();
            Instrument.Stub(x => x.Scan).Return(Scan);

            CmosProtector = MockRepository.GenerateMock<ICmosProtector>();
            Instrument.Stub(x => x.CmosProtector).Return(CmosProtector);

            ProbeCorrector = MockRepository.GenerateMock<IProbeCorrector>();
            // ProbeCorrector hangs off Optics, not off the instrument like the detector and
            // acquisition mocks.
            Optics.Stub(x => x.ProbeCorrector).Return(ProbeCorrector);

            MetadataConverterHelper = MockRepository.GenerateMock<IMetadataConverterHelper>();
            Instrument.Stub(x => x.MetadataConverterHelper).Return(MetadataConverterHelper);
        }

        /// <summary>
        /// The finalizer passes false, and Dispose(bool) does nothing in that case. A mock that is
        /// never disposed therefore leaves its instrument registered in OmpFactory.
        /// </summary>
        ~OmpMock()
        {
            Dispose(false);
        }

        /// <summary>
        /// After this runs, Instrument.IsDisposed reads true; before, with no stub, it read the
        /// default false. It changes only that stub and leaves OmpFactory as it is.
        /// </summary>
        public static void DisposeOmpMock(OmpMock ompMock)
        {
            ompMock.Instrument.Stub(x => x.IsDisposed).Return(true);
        }

        /// <summary>
        /// Valves default to Opened, and passing another ValveState changes only what
        /// Vacuum.ColumnValvesState returns. Source.HVState always reads Off.
        /// </summary>
        public static OmpMock CreateOperationalMicroscope(ValveState columnValvesState = ValveState.Opened)
        {
            var ompMock = new OmpMock();
            ompMock.Vacuum.Stub(x => x.ColumnValvesState).Return(columnValvesState);
            ompMock.Source.Stub(x => x.HVState).Return(HighVoltageState.Off);
            return ompMock;
        }

        /// <summary>
        /// Returned as IDisposable so callers can scope the replacement with using. Disposing sets
        /// OmpFactory's instrument to null, not back to any instrument registered before.
        /// </summary>
        public static IDisposable ReplaceInstrumentWithMock()
        {
            return new OmpMock();
        }

        public static IDisposable CreateOmpMockAndReplaceInstrumentWithMockedInstrument(int nrSuperXDetectors = 1)
        {
            var ompMock = new OmpMock();
            // Enumerable.Repeat repeats one reference, so the sequence holds nrSuperXDetectors
            // entries that are all the same mock. For example, 2 gives two entries where a stub
            // added through one shows through both. Zero gives an empty list, and a negative count
            // throws ArgumentOutOfRangeException.
            IEnumerable<ISuperXDetector> superXDetectors = Enumerable.Repeat(MockRepository.GenerateMock<ISuperXDetector>(), nrSuperXDetectors);
            // ToList materializes the sequence once, so EdxDetectors returns this one list on
            // every call.
            IList<IEdxDetector> edxDetectors = superXDetectors.Cast<IEdxDetector>().ToList();
            ompMock.Detectors.Stub(x => x.EdxDetectors).Return(edxDetectors);
            return ompMock;
        }

        /// <summary>
        /// Reads the detectors through OmpFactory.Instrument rather than an OmpMock field, so it
        /// acts on whatever instrument OmpFactory currently holds. With an instrument from
        /// CreateOmpMockAndReplaceInstrumentWithMockedInstrument, every entry is the same mock, so
        /// the ShapingTimes stub, a one-element array holding shapingTime, shows through all of
        /// them.
        /// </summary>
        public static void StubSuperXDetector(double shapingTime = 5.97382E-06)
        {
            var superXDetectors = SuperXDetectors(OmpFactory.Instrument.Detectors);
            var superXDetector = superXDetectors.FirstOrDefault();
            superXDetector.Stub(p => p.ShapingTimes).Return(new[] { shapingTime });
        }

        /// <summary>
        /// Gives the optics, column mode and stage a workable starting state. Each PropertyBehavior
        /// call turns a property into a plain stored value, so a later read returns what was last
        /// written. That stubbing must come before the assignments below, because without it,
        /// setting a property on a mock does not make its getter return the value. Tests may
        /// overwrite any of these values after this call.
        /// </summary>
        public void ActivateOmpMock()
        {
            // These chains resolve through the getters stubbed in the constructor, so this method
            // needs that graph and works on the same objects as the public fields.
            Instrument.Column.Stub(x => x.Mode).PropertyBehavior();
            // GetApertureMechanismMock runs once here, so ApertureMechanisms returns one list of
            // three mechanisms on every call.
            Instrument.Column.Stub(x => x.ApertureMechanisms).Return(GetApertureMechanismMock());
            Instrument.Column.Optics.Illumination.Stub(x => x.SpotSizeIndex).PropertyBehavior();
            Instrument.Column.Optics.Projection.Stub(x => x.Mode).PropertyBehavior();
            Instrument.Column.Optics.Projection.Stub(x => x.CameraLengthIndex).PropertyBehavior();
            Instrument.Column.Optics.Projection.Stub(x => x.MagnificationIndex).PropertyBehavior();
            Instrument.Column.Optics.Projection.Stub(x => x.Magnification).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.Intensity).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.IlluminatedAreaDiameter).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.BeamShift).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.BeamAlignmentShift).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.IsIntensityZoomEnabled).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.ProbeMode).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.BeamConvergence).PropertyBehavior();
            Instrument.Column.Optics.Illumination.Stub(x => x.StemMagnification).PropertyBehavior();
            // Unlike its neighbours this is a fixed return, not a stored property, so assigning to
            // it does not change what it reports.
            Instrument.Column.Optics.Illumination.Stub(x => x.IsIntensityDefocusAvailable).Return(true);
            Instrument.Column.Optics.Illumination.Stub(x => x.IntensityDefocus).PropertyBehavior();
            Instrument.Column.Optics.Stub(x => x.AutoNormalizeEnabled).PropertyBehavior();
            Instrument.Column.Stage.Stub(x => x.State).Return(StageState.Ready);
            // Accepts any position, flag and axis mask and does nothing, so a move never changes
            // State, which keeps reading Ready.
            Instrument.Column.Stage.Stub(x => x.Move(Arg<StagePosition>.Is.Anything, Arg<bool>.Is.Anything, Arg<StageAxisMask>.Is.Anything));
            Instrument.Column.Source.Stub(x => x.Type).Return(SourceType.XFEG);

            // The assignments from here on rely on the PropertyBehavior stubs above. They start
            // the optics in imaging mode with zero indices, shifts and intensity.
            Instrument.Column.Optics.Illumination.SpotSizeIndex = 0;
            Instrument.Column.Optics.Projection.Mode = ProjectionMode.Imaging;

            // The column mode and Illumination.ProbeMode below both say Parallel, but they are
            // separate stored values, so changing one does not update the other.
            Instrument.Column.Mode = new ColumnMode
            {
                ColumnOperatingMode = ColumnOperatingMode.Full,
                Eftem = true,
                IlluminationProbeSubMode = null,
                IlluminationMode = Rendario.SharedObjects.IlluminationMode.Probe,
                ObjectiveLensMode = ObjectiveLensMode.On,
                ProbeMode = ProbeMode.Parallel,
                ProjectorMode = ProjectorMode.Imaging
            };
            Instrument.Column.Optics.Projection.CameraLengthIndex = 0;
            Instrument.Column.Optics.Projection.MagnificationIndex = 0;
            Instrument.Column.Optics.Projection.Magnification = 0;
            Instrument.Column.Optics.Illumination.BeamShift = new SizeF(0, 0);
            Instrument.Column.Optics.Illumination.BeamAlignmentShift = new SizeF(0, 0);
            Instrument.Column.Optics.Illumination.IsIntensityZoomEnabled = false;
            Instrument.Column.Optics.AutoNormalizeEnabled = false;
            Instrument.Column.Optics.Illumination.IlluminatedAreaDiameter = 0;
            Instrument.Column.Optics.Illumination.Intensity = 0;
            Instrument.Column.Optics.Illumination.ProbeMode = ProbeMode.Parallel;
            Instrument.Column.Optics.Illumination.BeamConvergence = 0.001;
            Instrument.Column.Optics.Illumination.StemMagnification = 10000;
            Instrument.Column.Optics.Illumination.IntensityDefocus = 0;
        }

        /// <summary>
        /// Sets up the energy filter. The adjustable values become stored properties that start at
        /// their type defaults, since none is assigned here, while the range getters return fixed
        /// RangeData objects. For example, GetSlitWidthRange() yields 0 to 12 and
        /// GetHighTensionOffsetRange() yields -50 to 3000. Each range object is created once at
        /// stub time, so every call returns the same instance.
        /// </summary>
        public void ActivateEnergyFilterOmpMock()
        {
            EnergyFilter.Stub(x => x.PrismEnergyShift).PropertyBehavior();
            EnergyFilter.Stub(x => x.GetPrismEnergyShiftRange()).Return(new RangeData<double>(-10000, 10000));
            EnergyFilter.Stub(x => x.AdjustVoltage).PropertyBehavior();
            EnergyFilter.Stub(x => x.DriftTubeVoltage).PropertyBehavior();
            EnergyFilter.Stub(x => x.HighTensionOffset).PropertyBehavior();
            EnergyFilter.Stub(x => x.GetHighTensionOffsetRange()).Return(new RangeData<double>(-50, 3000));
            EnergyFilter.Stub(x => x.SlitWidth).PropertyBehavior();
            EnergyFilter.Stub(x => x.GetSlitWidthRange()).Return(new RangeData<double>(0, 12));
            EnergyFilter.Stub(x => x.Name).Return("Quantum");
            EnergyFilter.Stub(x => x.Mode).PropertyBehavior();
        }

        /// <summary>
        /// Builds a fresh generic parameter set on each call: a 1024 by 1024 readout area inside a
        /// 2048 by 2048 maximum, 1 by 1 binning, after-specimen shuttering and zero exposure. Area,
        /// binning X and Y, shuttering mode and exposure time are stored, so tests may change them.
        /// MaxArea and SupportedBinnings are fixed returns.
        /// </summary>
        public ICameraAcqParams GetCameraAcqParamsMock()
        {
            var binning = MockRepository.GenerateMock<IResolution>();
            binning.Stub(x => x.X).PropertyBehavior();
            binning.Stub(x => x.Y).PropertyBehavior();
            binning.X = 1;
            binning.Y = 1;
            var readout = MockRepository.GenerateMock<ICameraReadoutParams>();
            readout.Stub(x => x.MaxArea).Return(new Rectangle(0, 0, 2048, 2048));
            readout.Stub(x => x.Binning).Return(binning);
            readout.Stub(x => x.Area).PropertyBehavior();
            // The area starts at the origin and covers a quarter of MaxArea: 1024 × 1024 =
            // 1,048,576 pixels against 2048 × 2048 = 4,194,304.
            readout.Area = new Rectangle(0, 0, 1024, 1024);
            // The list holds a real Resolution, not a mock, and offers only 1 by 1. It is built
            // once, so each read returns the same list.
            List<IResolution> supportedBinnings = new List<IResolution> { new Resolution(1, 1) };
            readout.Stub(x => x.SupportedBinnings).Return(supportedBinnings);

            ICameraShutteringParams shutteringParams = GetCameraShutteringParametersMock();
            ICameraExposureParams exposureParams = GetCameraExposureParametersMock();

            ICameraAcqParams cameraAcqParams = MockRepository.GenerateMock<ICameraAcqParams>();
            cameraAcqParams.Stub(x => x.Shuttering).Return(shutteringParams);
            cameraAcqParams.Stub(x => x.Readout).Return(readout);
            cameraAcqParams.Stub(x => x.Exposure).Return(exposureParams);

            return cameraAcqParams;
        }

        /// <summary>
        /// Uses the same 4096 readout, shuttering and exposure helpers as the other sets, plus a
        /// FractionationType whose Enabled reads true. The mock is returned as ICameraAcqParams, so
        /// callers must cast to reach FractionationType.
        /// </summary>
        public ICameraAcqParams GetDirectDetectionCameraAcqParamsMock()
        {
            var readout = GetCameraReadoutParametersMock();
            var shutter = GetCameraShutteringParametersMock();
            var exposure = GetCameraExposureParametersMock();

            var cameraAcqParams = MockRepository.GenerateMock<ITestableFractionatingAndDirectDetectionAcqParams>();
            cameraAcqParams.Stub(x => x.Shuttering).Return(shutter);
            cameraAcqParams.Stub(x => x.Readout).Return(readout);
            cameraAcqParams.Stub(x => x.Exposure).Return(exposure);

            var fractionations = MockRepository.GenerateMock<IFractionationType>();
            fractionations.Stub(x => x.Enabled).Return(true);
            cameraAcqParams.Stub(x => x.FractionationType).Return(fractionations);

            return cameraAcqParams;
        }

        /// <summary>
        /// Same shape as GetDirectDetectionCameraAcqParamsMock but typed as IFalconAcqParams. It
        /// serves as the default parameters of both Falcon-typed detector mocks and feeds
        /// GetFalconECCameraSettingMock, with new objects made on each call.
        /// </summary>
        private IFalconAcqParams GetFalconECCameraAcqParamsMock()
        {
            var readout = GetCameraReadoutParametersMock();
            var shutter = GetCameraShutteringParametersMock();
            var exposure = GetCameraExposureParametersMock();

            var cameraAcqParams = MockRepository.GenerateMock<IFalconAcqParams>();
            cameraAcqParams.Stub(x => x.Shuttering).Return(shutter);
            cameraAcqParams.Stub(x => x.Readout).Return(readout);
            cameraAcqParams.Stub(x => x.Exposure).Return(exposure);

            var fractionations = MockRepository.GenerateMock<IFractionationType>();
            fractionations.Stub(x => x.Enabled).Return(true);
            cameraAcqParams.Stub(x => x.FractionationType).Return(fractionations);

            return cameraAcqParams;
        }

        /// <summary>
        /// Differs from the direct-detection set by having no FractionationType stub.
        /// GetBioQuantumCameraSettingMock pairs this set with a detector whose GetDefaultAcqParams
        /// returns the direct-detection set, so the setting and the detector default are different
        /// objects with different stubs.
        /// </summary>
        private IBioQuantumAcqParams GetBioQuantumCameraAcqParamsMock()
        {
            var readout = GetCameraReadoutParametersMock();
            var shutter = GetCameraShutteringParametersMock();
            var exposure = GetCameraExposureParametersMock();

            var cameraAcqParams = MockRepository.GenerateMock<IBioQuantumAcqParams>();
            cameraAcqParams.Stub(x => x.Shuttering).Return(shutter);
            cameraAcqParams.Stub(x => x.Readout).Return(readout);
            cameraAcqParams.Stub(x => x.Exposure).Return(exposure);

            return cameraAcqParams;
        }

        /// <summary>
        /// Readout shared by the private helpers and the direct-detection set: 1 by 1 binning, with
        /// Area equal to MaxArea at 4096 by 4096 from the origin. Unlike GetCameraAcqParamsMock, it
        /// stubs no SupportedBinnings.
        /// </summary>
        private ICameraReadoutParams GetCameraReadoutParametersMock()
        {
            var binning = MockRepository.GenerateMock<IResolution>();
            binning.Stub(x => x.X).PropertyBehavior();
            binning.Stub(x => x.Y).PropertyBehavior();
            binning.X = 1;
            binning.Y = 1;
            var readout = MockRepository.GenerateMock<ICameraReadoutParams>();
            readout.Stub(x => x.MaxArea).Return(new Rectangle(0, 0, 4096, 4096));
            readout.Stub(x => x.Binning).Return(binning);
            readout.Stub(x => x.Area).PropertyBehavior();
            readout.Area = new Rectangle(0, 0, 4096, 4096);
            return readout;
        }

        /// <summary>
        /// Fresh shuttering mock whose mode is a stored value starting at AfterSpecimen.
        /// </summary>
        private ICameraShutteringParams GetCameraShutteringParametersMock()
        {
            var shutteringParams = MockRepository.GenerateMock<ICameraShutteringParams>();
            shutteringParams.Stub(x => x.ShutteringMode).PropertyBehavior();
            shutteringParams.ShutteringMode = ShutteringMode.AfterSpecimen;
            return shutteringParams;
        }

        /// <summary>
        /// Fresh exposure mock whose ExposureTime is a stored value starting at 0.
        /// </summary>
        private ICameraExposureParams GetCameraExposureParametersMock()
        {
            var exposureParams = MockRepository.GenerateMock<ICameraExposureParams>();
            exposureParams.Stub(x => x.ExposureTime).PropertyBehavior();
            exposureParams.ExposureTime = 0;
            return exposureParams;
        }

        /// <summary>
        /// GetDefaultFluCamAcqParams returns one shared parameter object, so a value set by one
        /// caller is seen by the next. Of the four stored properties only Binning gets a start
        /// value, 1 by 1. CorrectionMode, ExposureTime and Gain hold their type defaults until set.
        /// </summary>
        public IFluCamCameraDetector GetFluCamMock()
        {
            var fluCamDetector = MockRepository.GenerateMock<IFluCamCameraDetector>();
            fluCamDetector.Stub(x => x.Name).Return("flucam");

            var flucamAcqParams = MockRepository.GenerateMock<IFlucamAcqParams>();
            flucamAcqParams.Stub(x => x.CorrectionMode).PropertyBehavior();
            flucamAcqParams.Stub(x => x.Binning).PropertyBehavior();
            flucamAcqParams.Stub(x => x.ExposureTime).PropertyBehavior();
            flucamAcqParams.Stub(x => x.Gain).PropertyBehavior();   
            flucamAcqParams.Binning = new Resolution(1, 1);
            fluCamDetector.Stub(x => x.GetDefaultFluCamAcqParams()).Return(flucamAcqParams);

            return fluCamDetector;
        }

        /// <summary>
        /// Builds inline the same values the private helpers produce: a 4096 by 4096 readout with 1
        /// by 1 binning, after-specimen shuttering and zero exposure. The result is returned as
        /// ICetaAcqParams.
        /// </summary>
        public ICetaAcqParams GetCetaAcqParamsMock()
        {
            var binning = MockRepository.GenerateMock<IResolution>();
            binning.Stub(x => x.X).PropertyBehavior();
            binning.Stub(x => x.Y).PropertyBehavior();
            binning.X = 1;
            binning.Y = 1;
            var readout = MockRepository.GenerateMock<ICameraReadoutParams>();
            readout.Stub(x => x.MaxArea).Return(new Rectangle(0, 0, 4096, 4096));
            readout.Stub(x => x.Binning).Return(binning);
            readout.Stub(x => x.Area).PropertyBehavior();
            readout.Area = new Rectangle(0, 0, 4096, 4096);

            var shutteringParams = MockRepository.GenerateMock<ICameraShutteringParams>();
            shutteringParams.Stub(x => x.ShutteringMode).PropertyBehavior();
            shutteringParams.ShutteringMode = ShutteringMode.AfterSpecimen;

            var exposureParams = MockRepository.GenerateMock<ICameraExposureParams>();
            exposureParams.Stub(x => x.ExposureTime).PropertyBehavior();
            exposureParams.ExposureTime = 0;

            var cameraAcqParams = MockRepository.GenerateMock<ICetaAcqParams>();
            cameraAcqParams.Stub(x => x.Shuttering).Return(shutteringParams);
            cameraAcqParams.Stub(x => x.Readout).Return(readout);
            cameraAcqParams.Stub(x => x.Exposure).Return(exposureParams);

            return cameraAcqParams;
        }

        /// <summary>
        /// Picks which acquisition overload to stub from which argument is null. With a raw image,
        /// the two-argument FluCam overload returns it for any detector and parameters. Otherwise
        /// the ICameraSetting overload returns rawImageResult. Neither stub has a repeat limit, so
        /// every call hands back the same object.
        /// </summary>
        public void FakeSingleCameraAcquisition(Imaging.RawImage rawImage, RawImageResult rawImageResult)
        {
            if (rawImage != null)
            {
                Acquisition.Stub(x => x.AcquireCcdImage(Arg<IFluCamDetector>.Is.Anything, Arg<IFlucamAcqParams>.Is.Anything)).Return(rawImage);
            }
            else
            {
                // rawImageResult is passed through without being read, so a null here makes the
                // stub return null.
                Acquisition.Stub(x => x.AcquireCcdImage(Arg<ICameraSetting>.Is.Anything)).Return(rawImageResult);
            }
        }

        /// <summary>
        /// Queues repeat one-shot results instead of one lasting stub, each backed by its own Clone
        /// of the image. For example, repeat = 3 with a raw image stubs the FluCam overload three
        /// times, and three calls receive three distinct objects in order. A repeat of 0 or less
        /// stubs nothing. When rawImage is null, rawImageResult and its RawImage are read to build
        /// the copies, so neither may be null.
        /// </summary>
        public void FakeSingleCameraAcquisition(Imaging.RawImage rawImage, RawImageResult rawImageResult, int repeat)
        {
            if (rawImage != null)
            {
                for (int i = 0; i < repeat; i++)
                {
                    // Clone is called once per pass, so each queued stub returns a different
                    // object.
                    var rawImageDuplicate = rawImage.Clone(Imaging.RawImage.Access.Default);
                    Acquisition.Stub(x => x.AcquireCcdImage(Arg<IFluCamDetector>.Is.Anything, Arg<IFlucamAcqParams>.Is.Anything)).Return(rawImageDuplicate).Repeat.Once();
                }
            }
            else
            {
                for (int i = 0; i < repeat; i++)
                {
                    // Each queued result holds its own clone of the image; the caller's
                    // RawImageResult keeps the image it was passed in with.
                    var rawImageDuplicate = rawImageResult.RawImage.Clone(Imaging.RawImage.Access.Default);
                    // The copy reuses the caller's Metadata and wraps the clone with this mock's
                    // MetadataConverterHelper.
                    var duplicatedRawImageResult = new RawImageResult(rawImageDuplicate, null, rawImageResult.Metadata, MetadataConverterHelper);
                    // Repeat.Once limits the duplicated result to a single call. Each pass adds one
                    // more one-shot stub, so repeat passes give repeat acquisitions.
                    Acquisition.Stub(x => x.AcquireCcdImage(Arg<ICameraSetting>.Is.Anything)).Return(duplicatedRawImageResult).Repeat.Once();
                }
            }
        }

        /// <summary>
        /// FindFluCam returns the one detector built here by GetFluCamMock, the same instance on
        /// every call.
        /// </summary>
        public void FakeFluCamDetectors()
        {
            var fluCamMock = GetFluCamMock();
            Acquisition.Stub(x => x.FindFluCam()).Return(fluCamMock);
        }

        /// <summary>
        /// Generic detector named Ceta: inserted, post-column, insertable and dose sensitive.
        /// GetDefaultAcqParams returns one parameter set built when this method runs, so repeated
        /// calls on this detector share it.
        /// </summary>
        public ICameraDetector GetCameraDetectorMock()
        {
            var cameraDetector = MockRepository.GenerateMock<ICameraDetector>();
            cameraDetector.Stub(x => x.GetDefaultAcqParams()).Return(GetCameraAcqParamsMock());
            var cameraProperties = MockRepository.GenerateMock<ICameraProperties>();
            cameraProperties.Stub(x => x.DoseSensitive).Return(true);
            cameraProperties.Stub(x => x.Insertable).Return(true);
            cameraDetector.Stub(x => x.Properties).Return(cameraProperties);
            cameraDetector.Stub(x => x.InsertionState).Return(DetectorInsertionState.Inserted);
            cameraDetector.Stub(x => x.Location).Return(CameraLocation.PostColumn);
            cameraDetector.Stub(x => x.Name).Return("Ceta");
            return cameraDetector;
        }

        /// <summary>
        /// Its default parameters come from GetCetaAcqParamsMock. Unlike the generic detector, it
        /// has no Properties stub.
        /// </summary>
        public ICetaCameraDetector GetCetaCameraDetectorMock()
        {
            var cetaCameraDetector = MockRepository.GenerateMock<ICetaCameraDetector>();
            cetaCameraDetector.Stub(x => x.GetDefaultAcqParams()).Return(GetCetaAcqParamsMock());
            cetaCameraDetector.Stub(x => x.InsertionState).Return(DetectorInsertionState.Inserted);
            cetaCameraDetector.Stub(x => x.Location).Return(CameraLocation.PostColumn);
            cetaCameraDetector.Stub(x => x.Name).Return("BM-Ceta");
            return cetaCameraDetector;
        }

        /// <summary>
        /// CameraType follows the argument, GIF by default, and InsertionDelay reads 10. Its
        /// properties stub only Insertable as true, with DoseSensitive left unstubbed.
        /// </summary>
        public ICameraDetector GetBioQuantumCameraDetectorMock(BioQuantumCameraDetectorType cameraDetectorType = BioQuantumCameraDetectorType.GIF)
        {
            var cameraProperties = MockRepository.GenerateMock<ICameraProperties>();
            cameraProperties.Stub(x => x.Insertable).Return(true);

            var cameraDetector = MockRepository.GenerateMock<IBioQuantumCameraDetector>();
            cameraDetector.Stub(x => x.GetDefaultAcqParams()).Return(GetDirectDetectionCameraAcqParamsMock());
            cameraDetector.Stub(x => x.Properties).Return(cameraProperties);
            cameraDetector.Stub(x => x.InsertionDelay).Return(10);
            cameraDetector.Stub(x => x.InsertionState).Return(DetectorInsertionState.Inserted);
            cameraDetector.Stub(x => x.Location).Return(CameraLocation.PostColumn);
            cameraDetector.Stub(x => x.Name).Return("BM-BioQuantum");
            cameraDetector.Stub(x => x.CameraType).Return(cameraDetectorType);
            return cameraDetector;
        }

        /// <summary>
        /// Post-column Falcon-typed detector that is insertable, dose sensitive and reports
        /// varidistant fractionation support. Its default parameters come from
        /// GetFalconECCameraAcqParamsMock, with fractionation enabled.
        /// </summary>
        public IFalconECCameraDetector GetFalconECCameraDetectorMock()
        {
            var cameraProperties = MockRepository.GenerateMock<ICameraProperties>();
            cameraProperties.Stub(x => x.Insertable).Return(true);
            cameraProperties.Stub(x => x.DoseSensitive).Return(true);

            var cameraDetector = MockRepository.GenerateMock<IFalconECCameraDetector>();
            cameraDetector.Stub(x => x.GetDefaultAcqParams()).Return(GetFalconECCameraAcqParamsMock());
            cameraDetector.Stub(x => x.Properties).Return(cameraProperties);
            cameraDetector.Stub(x => x.InsertionDelay).Return(10);
            cameraDetector.Stub(x => x.InsertionState).Return(DetectorInsertionState.Inserted);
            cameraDetector.Stub(x => x.SupportsVaridistantFractionation).Return(true);
            cameraDetector.Stub(x => x.Location).Return(CameraLocation.PostColumn);
            cameraDetector.Stub(x => x.Name).Return("BM-Falcon");
            return cameraDetector;
        }

        /// <summary>
        /// Built exactly like GetFalconECCameraDetectorMock and typed the same. Only Location,
        /// which reads Corrector, and Name, which reads EF-Falcon, tell the two apart.
        /// </summary>
        public IFalconECCameraDetector GetDragonFlyCameraDetectorMock()
        {
            var cameraProperties = MockRepository.GenerateMock<ICameraProperties>();
            cameraProperties.Stub(x => x.Insertable).Return(true);
            cameraProperties.Stub(x => x.DoseSensitive).Return(true);

            var cameraDetector = MockRepository.GenerateMock<IFalconECCameraDetector>();
            cameraDetector.Stub(x => x.GetDefaultAcqParams()).Return(GetFalconECCameraAcqParamsMock());
            cameraDetector.Stub(x => x.Properties).Return(cameraProperties);
            cameraDetector.Stub(x => x.InsertionDelay).Return(10);
            cameraDetector.Stub(x => x.InsertionState).Return(DetectorInsertionState.Inserted);
            cameraDetector.Stub(x => x.SupportsVaridistantFractionation).Return(true);
            cameraDetector.Stub(x => x.Location).Return(CameraLocation.Corrector);
            cameraDetector.Stub(x => x.Name).Return("EF-Falcon");
            return cameraDetector;
        }

        /// <summary>
        /// Pairs the generic detector with a second, separate parameter set, so the setting's
        /// parameters are not the object the detector's GetDefaultAcqParams returns.
        /// </summary>
        public CameraSetting GetCameraSettingMock()
        {
            ICameraDetector cameraDetector = GetCameraDetectorMock();
            ICameraAcqParams acqParams = GetCameraAcqParamsMock();
            return new CameraSetting(cameraDetector, acqParams);
        }

        /// <summary>
        /// The Ceta detector is paired here with the generic 2048 parameter set, not with the 4096
        /// set its own GetDefaultAcqParams returns.
        /// </summary>
        public CameraSetting GetCetaCameraSettingMock()
        {
            ICameraDetector cameraDetector = GetCetaCameraDetectorMock();
            ICameraAcqParams acqParams = GetCameraAcqParamsMock();
            return new CameraSetting(cameraDetector, acqParams);
        }

        public CameraSetting GetFalconECCameraSettingMock()
        {
            ICameraDetector cameraDetector = GetFalconECCameraDetectorMock();
            IFalconAcqParams acqParams = GetFalconECCameraAcqParamsMock();
            return new CameraSetting(cameraDetector, acqParams);
        }

        /// <summary>
        /// The argument only sets the detector's CameraType. The parameters are the BioQuantum set
        /// without a fractionation stub.
        /// </summary>
        public CameraSetting GetBioQuantumCameraSettingMock(BioQuantumCameraDetectorType bioQuantumCameraDetectorType = BioQuantumCameraDetectorType.GIF)
        {
            ICameraDetector cameraDetector = GetBioQuantumCameraDetectorMock(bioQuantumCameraDetectorType);
            IBioQuantumAcqParams acqParams = GetBioQuantumCameraAcqParamsMock();
            return new CameraSetting(cameraDetector, acqParams);
        }

        /// <summary>
        /// Builds three aperture mechanisms with ids CL, OL and SA. Each is retractable, in state
        /// Out, and offers the same four apertures, 20, 50, 70 and 100, whose names are their
        /// diameters as text. All three report the 20 aperture as selected. SelectedAperture and
        /// State are fixed returns, so code that selects or inserts an aperture on these mocks does
        /// not change what they report.
        /// </summary>
        public List<IApertureMechanism> GetApertureMechanismMock()
        {
            var aperture20 = MockRepository.GenerateMock<IAperture>();
            var aperture50 = MockRepository.GenerateMock<IAperture>();
            var aperture70 = MockRepository.GenerateMock<IAperture>();
            var aperture100 = MockRepository.GenerateMock<IAperture>();
            aperture20.Stub(x => x.Name).Return("20");
            aperture20.Stub(x => x.Diameter).Return(20);
            aperture50.Stub(x => x.Name).Return("50");
            aperture50.Stub(x => x.Diameter).Return(50);
            aperture70.Stub(x => x.Name).Return("70");
            aperture70.Stub(x => x.Diameter).Return(70);
            aperture100.Stub(x => x.Name).Return("100");
            aperture100.Stub(x => x.Diameter).Return(100);
            // One list instance is shared by all three mechanisms, so changing its contents
            // changes Apertures on each of them.
            var apertures = new List<IAperture> { aperture20, aperture50, aperture70, aperture100 };

            var cLAperture = MockRepository.GenerateMock<IApertureMechanism>();
            cLAperture.Stub(x => x.Id).Return(ApertureMechanismId.CL);
            cLAperture.Stub(x => x.Type).Return(ApertureMechanismType.Aperture);
            cLAperture.Stub(x => x.Apertures).Return(apertures);
            cLAperture.Stub(x => x.SelectedAperture).Return(aperture20);
            cLAperture.Stub(x => x.IsRetractable).Return(true);
            cLAperture.Stub(x => x.State).Return(ApertureMechanismState.Out);

            var oLAperture = MockRepository.GenerateMock<IApertureMechanism>();
            oLAperture.Stub(x => x.Id).Return(ApertureMechanismId.OL);
            oLAperture.Stub(x => x.Type).Return(ApertureMechanismType.Aperture);
            oLAperture.Stub(x => x.Apertures).Return(apertures);
            oLAperture.Stub(x => x.SelectedAperture).Return(aperture20);
            oLAperture.Stub(x => x.IsRetractable).Return(true);
            oLAperture.Stub(x => x.State).Return(ApertureMechanismState.Out);

            var sAAperture = MockRepository.GenerateMock<IApertureMechanism>();
            sAAperture.Stub(x => x.Id).Return(ApertureMechanismId.SA);
            sAAperture.Stub(x => x.Type).Return(ApertureMechanismType.Aperture);
            sAAperture.Stub(x => x.Apertures).Return(apertures);
            sAAperture.Stub(x => x.SelectedAperture).Return(aperture20);
            sAAperture.Stub(x => x.IsRetractable).Return(true);
            sAAperture.Stub(x => x.State).Return(ApertureMechanismState.Out);
            return new List<IApertureMechanism> { cLAperture, oLAperture, sAAperture };
        }

        /// <summary>
        /// Returns six STEM detectors that differ only in Name and Id; all are single-channel,
        /// retractable and inserted, with gain and offset ranges from 0 to 1. The list order fixes
        /// their positions; for example, index 0 is the detector named haadf with Id Detector.DF. A
        /// new set of mocks is built on each call, and nothing here attaches them to the Detectors
        /// mock.
        /// </summary>
        public List<IStemDetector> GetStemDetectorsMock()
        {
            // base haadf detector
            var haadfWithId256 = MockRepository.GenerateMock<IStemDetector>();
            haadfWithId256.Stub(sd => sd.Name).Return("haadf");
            haadfWithId256.Stub(sd => sd.IsRetractable).Return(true);
            haadfWithId256.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            haadfWithId256.Stub(sd => sd.Id).Return(Detector.DF);
            haadfWithId256.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            haadfWithId256.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            haadfWithId256.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var bfWithId513 = MockRepository.GenerateMock<IStemDetector>();
            bfWithId513.Stub(sd => sd.Name).Return("bf");
            bfWithId513.Stub(sd => sd.IsRetractable).Return(true);
            bfWithId513.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            bfWithId513.Stub(sd => sd.Id).Return(Detector.Virtual_BF);
            bfWithId513.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            bfWithId513.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            bfWithId513.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var bfsegWithId528 = MockRepository.GenerateMock<IStemDetector>();
            bfsegWithId528.Stub(sd => sd.Name).Return("bf-s");
            bfsegWithId528.Stub(sd => sd.IsRetractable).Return(true);
            bfsegWithId528.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            bfsegWithId528.Stub(sd => sd.Id).Return(Detector.Virtual_LAADF_Inner);
            bfsegWithId528.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            bfsegWithId528.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            bfsegWithId528.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var df2WithId514 = MockRepository.GenerateMock<IStemDetector>();
            df2WithId514.Stub(sd => sd.Name).Return("df2");
            df2WithId514.Stub(sd => sd.IsRetractable).Return(true);
            df2WithId514.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            df2WithId514.Stub(sd => sd.Id).Return(Detector.Virtual_LAADF_Back);
            df2WithId514.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            df2WithId514.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            df2WithId514.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var df4WithId515 = MockRepository.GenerateMock<IStemDetector>();
            df4WithId515.Stub(sd => sd.Name).Return("df4");
            df4WithId515.Stub(sd => sd.IsRetractable).Return(true);
            df4WithId515.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            df4WithId515.Stub(sd => sd.Id).Return(Detector.Virtual_HAADF);
            df4WithId515.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            df4WithId515.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            df4WithId515.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var df3WithId517 = MockRepository.GenerateMock<IStemDetector>();
            df3WithId517.Stub(sd => sd.Name).Return("df-s");
            df3WithId517.Stub(sd => sd.IsRetractable).Return(true);
            df3WithId517.Stub(sd => sd.Type).Return(DetectorType.SingleChannel);
            df3WithId517.Stub(sd => sd.Id).Return(Detector.Virtual_HAADF_Inner);
            df3WithId517.Stub(sd => sd.InsertionState).Return(DetectorInsertionState.Inserted);
            df3WithId517.Stub(sd => sd.GetGainRange()).Return(new RangeData<double>(0, 1));
            df3WithId517.Stub(sd => sd.GetOffsetRange()).Return(new RangeData<double>(0, 1));

            var stemDetectors = new List<IStemDetector> { haadfWithId256, bfWithId513, bfsegWithId528, df2WithId514, df4WithId515, df3WithId517 };

            return stemDetectors;
        }

        /// <summary>
        /// Only ProductFamily is stubbed, to Titan. Other configuration members keep their
        /// defaults.
        /// </summary>
        public void FakeTitan()
        {
            Instrument.Configuration.Stub(x => x.ProductFamily).Return(MicroscopeType.Titan);
        }

        /// <summary>
        /// The three Expect calls both return values and record expectations that must each be met
        /// at least once. A test calling VerifyAllExpectations on Instrument or Projection
        /// therefore fails unless Mode, OpticalMode and the projection Mode were read. ProbeMode
        /// and IlluminationMode on Illumination are plain stubs and are not checked.
        /// </summary>
        public void FakeStemMode()
        {
            Instrument.Expect(x => x.Mode).Return(InstrumentMode.STEM).Repeat.AtLeastOnce();
            Projection.Expect(x => x.OpticalMode).Return(OpticalMode.Diffraction).Repeat.AtLeastOnce();
            Projection.Expect(x => x.Mode).Return(ProjectionMode.LowMagnification).Repeat.AtLeastOnce();
            Illumination.Stub(x => x.ProbeMode).Return(ProbeMode.Convergent);
            // This IlluminationMode is the Omp interface enum, a different type from the
            // SharedObjects IlluminationMode used for the column mode in ActivateOmpMock.
            Illumination.Stub(x => x.IlluminationMode).Return(Rendario.Applications.Common.Omp.Interface.IlluminationMode.Probe);
        }

        /// <summary>
        /// Runs the managed cleanup, then suppresses the finalizer, since it would have nothing
        /// left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing branch does work. A call with false, as from the finalizer, returns
        /// without touching OmpFactory.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Marks the instrument disposed before unregistering it, so code still holding the
                // mock reads IsDisposed as true.
                DisposeOmpMock(this);
                OmpFactory.SetInstrument(null);
            }
        }
    }
}
