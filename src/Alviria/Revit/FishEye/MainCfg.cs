using System;
using System.Globalization;
using System.IO;
using Alviria.Revit.Utils;

namespace Alviria.Revit.FishEye
{
    /// <summary>
    /// Picking settings, read from MainCfg.txt beside the assembly: one "name=value" a line, the
    /// offset in millimetres and the angle in degrees. A setting the file lacks keeps its value.
    /// </summary>
    public class MainCfg
    {
        private static readonly MainCfg instance_ = new MainCfg();

        public static MainCfg Instance => instance_;

        /// <summary>
        /// How far a marker stands off the picked face, in feet.
        /// </summary>
        public double ShotpointOffset { get; private set; } = UnitConverter.FromMillimeters(1000.0);

        /// <summary>
        /// Normals within this angle of vertical, in radians, snap to straight up or down.
        /// </summary>
        public double FaceAngle { get; private set; } = 5.0 * Math.PI / 180.0;

        public void Init()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(MainCfg).Assembly.Location), "MainCfg.txt");
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] pair = line.Split('=');
                if (pair.Length != 2) continue;
                double value = double.Parse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                if (pair[0].Trim() == "ShotpointOffset") ShotpointOffset = UnitConverter.FromMillimeters(value);
                else if (pair[0].Trim() == "FaceAngle") FaceAngle = value * Math.PI / 180.0;
            }
        }
    }
}
