using System;
using Autodesk.Revit.DB;

namespace Alviria.Revit.SphericalShotsAPI
{
    /// <summary>
    /// A point compared by value, so that the same vertex of two triangles is one key.
    /// </summary>
    class AdvancedXYZ : IEquatable<AdvancedXYZ>
    {
        public AdvancedXYZ(XYZ point)
        {
            X = point.X;
            Y = point.Y;
            Z = point.Z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public bool Equals(AdvancedXYZ other)
        {
            return other != null && X == other.X && Y == other.Y && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AdvancedXYZ);
        }

        public override int GetHashCode()
        {
            return (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        }
    }
}
