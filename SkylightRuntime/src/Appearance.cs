/*
 * Holds one placement, a point and an area, and stores it as three 32-bit integers: X, Y, then the
 * area's numeric value. Read must consume them in that same order.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace Skylight.Runtime {
    public sealed class Appearance {
        public Point Location;
        public AppearanceArea Area;

        public Appearance() {
        }

        public Appearance(Point location, AppearanceArea area) {
            Location = location;
            Area = area;
        }

        internal void Write(BinaryWriter writer) {
            writer.Write(Location.X);
            writer.Write(Location.Y);
            writer.Write((int)Area);
        }

        internal static Appearance Read(BinaryReader reader) {
            Appearance appearance = new Appearance();
            // Location is a field, so the X and Y of its Point can be set in place.
            appearance.Location.X = reader.ReadInt32();
            appearance.Location.Y = reader.ReadInt32();
            appearance.Area = (AppearanceArea)reader.ReadInt32();
            return appearance;
        }
    }
}
