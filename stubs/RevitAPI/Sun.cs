// Stand-in for Revit's sun settings (Autodesk.Revit.DB.SunAndShadowSettings): the place, the UTC times of
// the first and last frame and the minutes between frames, as the model file holds them; the sun's
// altitude and azimuth in a frame are worked out from the place and the frame's time.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class SunAndShadowSettings : Element
    {
        double latitude, longitude, interval;           // degrees north, degrees east, minutes
        DateTime start, end;                            // UTC
        public double NumberOfFrames => Math.Floor((end - start).TotalMinutes / interval) + 1;
        /// <summary>The frame's time in UTC; frames count from 1.</summary>
        public DateTime GetFrameTime(double frame) => start.AddMinutes((frame - 1) * interval);
        /// <summary>The sun's height above the horizon, in radians.</summary>
        public double GetFrameAltitude(double frame)
        {
            double phi = latitude * Math.PI / 180, decl = Declination(frame), h = HourAngle(frame);
            return Math.Asin(Math.Sin(phi) * Math.Sin(decl) + Math.Cos(phi) * Math.Cos(decl) * Math.Cos(h));
        }
        /// <summary>The sun's direction clockwise from north, in radians.</summary>
        public double GetFrameAzimuth(double frame)
        {
            double phi = latitude * Math.PI / 180, decl = Declination(frame), h = HourAngle(frame);
            return Math.Atan2(Math.Sin(h), Math.Cos(h) * Math.Sin(phi) - Math.Tan(decl) * Math.Cos(phi)) + Math.PI;
        }
        double Declination(double frame) => 23.44 * Math.PI / 180 * Math.Sin(2 * Math.PI * (284 + GetFrameTime(frame).DayOfYear) / 365);
        /// <summary>Solar time (UTC plus the longitude's hours) from noon, as an angle.</summary>
        double HourAngle(double frame) => (GetFrameTime(frame).TimeOfDay.TotalHours + longitude / 15 - 12) * Math.PI / 12;

        static DateTime Time(XElement x, string attr) =>
            DateTime.Parse((string)x.Attribute(attr), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        internal override void ReadXml(XElement x)
        {
            latitude = ModelFile.D(x, "latitude"); longitude = ModelFile.D(x, "longitude"); interval = ModelFile.D(x, "interval");
            start = Time(x, "start"); end = Time(x, "end");
        }
        internal override void WriteXml(XElement x)
        {
            x.SetAttributeValue("latitude", ModelFile.F(latitude)); x.SetAttributeValue("longitude", ModelFile.F(longitude));
            x.SetAttributeValue("start", start.ToString("s") + "Z"); x.SetAttributeValue("end", end.ToString("s") + "Z");
            x.SetAttributeValue("interval", ModelFile.F(interval));
        }
    }

    public partial class View
    {
        /// <summary>Revit gives each view its sun settings; the stand-in's model holds one, which all views share.</summary>
        public SunAndShadowSettings SunAndShadowSettings =>
            new FilteredElementCollector(Document).OfClass(typeof(SunAndShadowSettings)).FirstOrDefault() as SunAndShadowSettings;
    }
}
