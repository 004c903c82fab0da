/*
 * Holds one level's timing and monster-count settings and converts them to and from a
 * LevelProperties XML element. FromXml overwrites every setting from the element's attributes and
 * uses a default for each missing one. ToXml writes the same settings back, formatting TimeSpans
 * with the invariant "c" format so that FromXml can read them again. NestList is filled only by
 * callers, since neither XML method reads or writes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Cylarel.FieldGamesBaseModel;

namespace Cylarel.Digger.Engine
{
    public class LevelDefinition
    {
        public const string XmlElementName = "LevelProperties";

        public TimeSpan EnemyAppearanceDelay { get; set; }

        public TimeSpan FireballReloadTime { get; set; } = TimeSpan.FromSeconds(5);

        public TimeSpan HobbinToNobbinTransformTime { get; set; }

        public int Id { get; private set; }

        public List<Coordinates> NestList { get; private set; }

        public TimeSpan NobbinToHobbinTransformTime { get; set; }

        public int TotalMonstersCount { get; set; }

        public int VisibleMonstersCount { get; set; }

        public LevelDefinition(int id)
        {
            Id = id;
            NestList = new List<Coordinates>();
        }

        public void FromXml(XElement levelProperties)
        {
            // Id is replaced only when the attribute exists; otherwise the id passed to the
            // constructor stays, so the "1" fallback below never applies.
            if (levelProperties.Attribute("Id") != null)
            {
                Id = int.Parse(levelProperties.Attribute("Id")?.Value ?? "1", CultureInfo.InvariantCulture);
            }

            // A missing timing attribute falls back to zero, written in "c" format as "00:00:00"
            // and then parsed back.
            EnemyAppearanceDelay = TimeSpan.Parse(levelProperties.Attribute("EnemyAppearanceDelay")?.Value ?? TimeSpan.Zero.ToString("c", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // This fallback is the property's current value instead of zero, so a fresh object
            // keeps its 5-second reload time when the attribute is absent.
            FireballReloadTime = TimeSpan.Parse(levelProperties.Attribute("FireballReloadTime")?.Value ?? FireballReloadTime.ToString("c", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            HobbinToNobbinTransformTime = TimeSpan.Parse(levelProperties.Attribute("HobbinToNobbinTransformTime")?.Value ?? TimeSpan.Zero.ToString("c", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            NobbinToHobbinTransformTime = TimeSpan.Parse(levelProperties.Attribute("NobbinToHobbinTransformTime")?.Value ?? TimeSpan.Zero.ToString("c", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // A missing count becomes 1. A non-numeric value makes int.Parse throw after the
            // earlier properties have already been assigned.
            TotalMonstersCount = int.Parse(levelProperties.Attribute("TotalMonstersCount")?.Value ?? "1", CultureInfo.InvariantCulture);
            VisibleMonstersCount = int.Parse(levelProperties.Attribute("VisibleMonstersCount")?.Value ?? "1", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With saveId false no Id attribute is written, so FromXml on that element keeps the
        /// reading object's own id.
        /// </summary>
        public XElement ToXml(bool saveId = true)
        {
            // The "c" format writes 5 seconds as "00:00:05", which TimeSpan.Parse with the
            // invariant culture reads back in FromXml.
            var element = new XElement(XmlElementName,
                new XAttribute("EnemyAppearanceDelay", EnemyAppearanceDelay.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("FireballReloadTime", FireballReloadTime.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("HobbinToNobbinTransformTime", HobbinToNobbinTransformTime.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("NobbinToHobbinTransformTime", NobbinToHobbinTransformTime.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("TotalMonstersCount", TotalMonstersCount),
                new XAttribute("VisibleMonstersCount", VisibleMonstersCount));

            if (saveId)
            {
                element.Add(new XAttribute("Id", Id));
            }

            return element;
        }
    }
}
