// Stand-in for SnapshotLib, the native fish-eye renderer: the scene it is handed lives in native memory,
// as points, triangles and colours; the camera keeps where it is aimed and writes a shot as a blank
// JPEG, or as an SVG or PDF holding only the overlay text. It draws no geometry and no sun paths.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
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

        /// <summary>
        /// Writes the shot of the scene to fileName, in the format of its extension (.jpg, .svg or .pdf),
        /// with the overlay lines, the sun paths (hour to unit direction, x east, y north, z up), the style,
        /// the reflections and the layout. The stand-in writes a blank white picture: the SVG and PDF hold
        /// the overlay lines as text, the JPEG nothing; the rest is not drawn.
        /// </summary>
        public unsafe void shot(SnapshotLib.Scene.Scene3D* scene, string fileName, string[] overlay, IList<SortedDictionary<int, double[]>> sunPaths, int style, bool reflectX, bool reflectY, bool layout)
        {
            const int size = 512;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    using (var bitmap = new System.Drawing.Bitmap(size, size))
                    {
                        using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                        {
                            graphics.Clear(System.Drawing.Color.White);
                        }
                        bitmap.Save(fileName, ImageFormat.Jpeg);
                    }
                    break;
                case ".svg":
                    XNamespace svg = "http://www.w3.org/2000/svg";
                    new XDocument(new XElement(svg + "svg", new XAttribute("width", size), new XAttribute("height", size),
                        new XElement(svg + "rect", new XAttribute("width", size), new XAttribute("height", size), new XAttribute("fill", "white")),
                        overlay.Select((line, i) => new XElement(svg + "text", new XAttribute("x", 8), new XAttribute("y", 16 + 14 * i),
                            new XAttribute("font-family", "Helvetica"), new XAttribute("font-size", 12), line)))).Save(fileName);
                    break;
                case ".pdf":
                    File.WriteAllBytes(fileName, Pdf(overlay));
                    break;
                default:
                    throw new ArgumentException("No shot format for " + fileName, nameof(fileName));
            }
        }

        /// <summary>A one-page PDF with the lines in Helvetica; characters beyond Latin-1 become '?'.</summary>
        static byte[] Pdf(string[] lines)
        {
            var content = new StringBuilder("BT /F1 10 Tf 14 TL 36 806 Td");
            foreach (string line in lines)
            {
                content.Append(" (");
                foreach (char c in line)
                {
                    content.Append(c == '(' || c == ')' || c == '\\' ? "\\" + c : c < 256 ? c.ToString() : "?");
                }
                content.Append(") Tj T*");
            }
            content.Append(" ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
            };
            // One byte per character, so string lengths are the byte offsets the xref needs.
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return pdf.ToString().Select(c => (byte)c).ToArray();
        }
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
