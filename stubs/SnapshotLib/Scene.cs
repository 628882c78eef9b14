// Stand-in for SnapshotLib, the native fish-eye renderer: the scene it is handed lives in native memory,
// as points, triangles and colours; the camera keeps where it is aimed. It draws nothing.
using System;
using System.Runtime.InteropServices;
using SnapshotLib.Base;
using SnapshotLib.Geometry;

namespace SnapshotLib
{
    /// <summary>Growable arrays in native memory.</summary>
    internal static unsafe class NativeArray
    {
        public static T* Create<T>() where T : unmanaged
        {
            var item = (T*)Marshal.AllocHGlobal(sizeof(T));
            *item = default;
            return item;
        }

        public static int Append<T>(ref T* items, ref int count, ref int capacity, T item) where T : unmanaged
        {
            if (count == capacity)
            {
                capacity = Math.Max(16, capacity * 2);
                items = items == null ? (T*)Marshal.AllocHGlobal(capacity * sizeof(T)) : (T*)Marshal.ReAllocHGlobal((IntPtr)items, (IntPtr)(capacity * sizeof(T)));
            }
            items[count] = item;
            return count++;
        }
    }
}

namespace SnapshotLib.Geometry
{
    public class Vector3d : IDisposable
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public void Dispose() { }
    }

    public struct Point3d { public double X, Y, Z; }

    public unsafe struct Points3d
    {
        Point3d* m_Items;
        int m_Count, m_Capacity;
        public static Points3d* create() => NativeArray.Create<Points3d>();
        public int add(double x, double y, double z) => NativeArray.Append(ref m_Items, ref m_Count, ref m_Capacity, new Point3d { X = x, Y = y, Z = z });
        public int Count => m_Count;
        public Point3d get(int index) => m_Items[index];
    }
}

namespace SnapshotLib.Base
{
    /// <summary>A colour packed as 0xRRGGBB.</summary>
    public unsafe struct Brushes
    {
        uint* m_Items;
        int m_Count, m_Capacity;
        public static Brushes* create() => NativeArray.Create<Brushes>();
        public int add(byte red, byte green, byte blue) => NativeArray.Append(ref m_Items, ref m_Count, ref m_Capacity, (uint)(red << 16 | green << 8 | blue));
        public int Count => m_Count;
        public uint get(int index) => m_Items[index];
    }

    /// <summary>Keeps the values it is aimed with, not the vectors, which the caller disposes.</summary>
    public class Camera : IDisposable
    {
        double[] m_Location = new double[3], m_Direction = { 0, 0, 1 }, m_DesiredUp = { 0, 1, 0 };
        public void applyLocation(Vector3d location) { m_Location = new[] { location.X, location.Y, location.Z }; }
        public void applyDirection(Vector3d direction) { m_Direction = new[] { direction.X, direction.Y, direction.Z }; }
        public void applyDesiredUp(Vector3d desiredUp) { m_DesiredUp = new[] { desiredUp.X, desiredUp.Y, desiredUp.Z }; }
        public void Dispose() { }
    }
}

namespace SnapshotLib.Scene
{
    /// <summary>A triangle: three point indices, its brush, and a bit for each excluded edge (1, 2, 4 for edges 1 to 3).</summary>
    public struct Triangle { public int A, B, C, Brush, ExcludedEdges; }

    public unsafe struct Objects
    {
        Triangle* m_Items;
        int m_Count, m_Capacity;
        public static Objects* create() => NativeArray.Create<Objects>();
        public int addTriangle(int a, int b, int c, int brush, int excludedEdges) =>
            NativeArray.Append(ref m_Items, ref m_Count, ref m_Capacity, new Triangle { A = a, B = b, C = c, Brush = brush, ExcludedEdges = excludedEdges });
        public int Count => m_Count;
        public Triangle get(int index) => m_Items[index];
    }

    public unsafe struct Scene3D
    {
        public Points3d* Points;
        public Objects* Objects;
        public Brushes* Brushes;

        public static Scene3D* create(Points3d* points, Objects* objects, Brushes* brushes)
        {
            var scene = NativeArray.Create<Scene3D>();
            scene->Points = points;
            scene->Objects = objects;
            scene->Brushes = brushes;
            return scene;
        }
    }
}
