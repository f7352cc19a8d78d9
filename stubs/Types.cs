// Stand-in for the product's types libraries (Rendario.Applications.Common.Types, Rendario.Common.Types, Rendario.Types).
// Its enums start at 1, so that a value nobody set is none of their members.
using System.Collections.Generic;
using System.IO;

namespace Rendario.Applications.Common.Types
{
    public enum CameraLocation
    {
        Bottom = 1,
        PostColumn,
        Corrector,
        SEMCamera,
        SEEComCamera
    }

    public enum SourceType
    {
        SchottkyEmitter = 1,
        XFEG
    }

    public class StagePosition
    {
        public StagePosition(double x, double y, double z, double alpha, double beta)
        {
            X = x;
            Y = y;
            Z = z;
            Alpha = alpha;
            Beta = beta;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double Alpha { get; }

        public double Beta { get; }
    }

    public interface IFileSystemProvider
    {
        IEnumerable<string> GetFilesFromDirectory(string path);

        void DeleteFileSafe(string path);
    }

    /// <summary>
    /// Works on the real file system.
    /// </summary>
    public class FileSystemProvider : IFileSystemProvider
    {
        public IEnumerable<string> GetFilesFromDirectory(string path)
        {
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// Deletes the file; a file that can't be deleted is left where it is, without an exception.
        /// </summary>
        public void DeleteFileSafe(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }
    }
}

namespace Rendario.Common.Types
{
    public enum Unit
    {
        Meter = 1
    }

    public class PhysicalValue
    {
        public PhysicalValue(double value, Unit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }

        public Unit Unit { get; }
    }

    public class PhysicalPoint
    {
        public PhysicalPoint(PhysicalValue x, PhysicalValue y)
        {
            X = x;
            Y = y;
        }

        public PhysicalValue X { get; }

        public PhysicalValue Y { get; }
    }

    /// <summary>
    /// The size of one pixel and the position of the first.
    /// </summary>
    public class SpatialScale
    {
        public SpatialScale(PhysicalPoint scale, PhysicalPoint offset)
        {
            Scale = scale;
            Offset = offset;
        }

        public PhysicalPoint Scale { get; }

        public PhysicalPoint Offset { get; }
    }
}

namespace Rendario.Types
{
    public class PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
