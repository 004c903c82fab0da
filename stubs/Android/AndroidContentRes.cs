// Stand-in for the Android OS (Android.Content.Res): only the members that the Digger code calls. Assets are the
// files under Assets/ in the app's output folder; string resources have the ids of the app's generated class
// Resource (Resource.designer.cs) and the texts of Resources/values/strings.xml in the output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }

    /// <summary>The screen: a default 800 x 480 (DesktopGL's default window) at density 1.</summary>
    public class Configuration
    {
        public int ScreenWidthDp { get; set; } = 800;
        public int ScreenHeightDp { get; set; } = 480;
    }

    public class Resources
    {
        internal static readonly Resources Instance = new Resources();

        private readonly Dictionary<string, Type> resourceClasses = new Dictionary<string, Type>();
        private Dictionary<string, string> strings;

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1 };

        /// <summary>The id of the resource <paramref name="name"/> of the kind <paramref name="defType"/>, 0 when none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = ResourceClass(defType)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public string GetString(int id)
        {
            if (strings == null)
            {
                strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml"))
                    .Root.Elements("string").ToDictionary(s => s.Attribute("name").Value, s => Unescape(s.Value));
            }

            var name = FindName(id, "string");
            if (name == null || !strings.TryGetValue(name, out var text))
            {
                throw new KeyNotFoundException("String resource ID #0x" + id.ToString("x"));
            }

            return text;
        }

        /// <summary>The name of the resource with this id among the kind <paramref name="defType"/>, or null.</summary>
        internal string FindName(int id, string defType)
        {
            return ResourceClass(defType)?.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;
        }

        /// <summary>The class Resource.String, Resource.Style... of the app among the loaded assemblies.</summary>
        private Type ResourceClass(string defType)
        {
            var typeName = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            if (!resourceClasses.TryGetValue(typeName, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => a.GetExportedTypes())
                    .FirstOrDefault(t => t.Name == typeName && t.DeclaringType?.Name == "Resource");
                if (type != null)
                {
                    resourceClasses[typeName] = type;
                }
            }

            return type;
        }

        /// <summary>Android's escapes in strings.xml: \n, \t, and a backslash before any other character.</summary>
        private static string Unescape(string text)
        {
            return Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }
    }
}
