using Rendario.Applications.Common.Omp.Interface;

namespace Rendario.Applications.Common.TestUtils
{
    /// <summary>
    /// Joins the camera and fractionation parameters in one interface, so that one mock can stand
    /// for the parameters of a direct-detection camera.
    /// </summary>
    public interface ITestableFractionatingAndDirectDetectionAcqParams : ICameraAcqParams, IFractionatingParams
    {
    }
}
