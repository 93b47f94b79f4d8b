// Part of the stand-in device: the app's package as installed on it. The head's Resources folder
// and Properties/AndroidManifest.xml are copied beside the program; ids are matched to names
// through the head's Resource class, and layouts are inflated into the device's views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Handheld
{
    static class ResourceFiles
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// The assembly of the app's activities, which holds its Resource class.
        /// </summary>
        internal static Assembly App;

        static Type resource;

        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Type Resource
        {
            get
            {
                if (resource == null || resource.Assembly != App)
                {
                    resource = App?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                    if (resource == null)
                    {
                        throw new InvalidOperationException("The app has no Resource class.");
                    }
                }
                return resource;
            }
        }

        static FieldInfo[] Fields(string kind)
        {
            var nested = Resource.GetNestedType(kind);
            return nested == null ? new FieldInfo[0] : nested.GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// The name of a resource id of a kind ("Layout", "Id", "Raw", "Drawable").
        /// </summary>
        internal static string Name(string kind, int id)
        {
            var field = Fields(kind).FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
            if (field == null)
            {
                throw new ArgumentException(string.Format("No {0} resource has the id 0x{1:x8}.", kind.ToLowerInvariant(), id));
            }
            return field.Name;
        }

        internal static int Id(string kind, string name)
        {
            var field = Fields(kind).FirstOrDefault(f => f.Name == name);
            if (field == null)
            {
                throw new ArgumentException(string.Format("The app has no {0} resource named {1}.", kind.ToLowerInvariant(), name));
            }
            return (int)field.GetValue(null);
        }

        /// <summary>
        /// The id's name if the app's Resource class has it, else null.
        /// </summary>
        internal static string IdName(int id)
        {
            var field = Fields("Id").FirstOrDefault(f => (int)f.GetValue(null) == id);
            return field?.Name;
        }

        /// <summary>
        /// The file Resources/folder/name.* (a resource's name has no extension).
        /// </summary>
        internal static string Find(string folder, string name)
        {
            // Only the unqualified folder is searched, and the first file with that base name
            // wins. Android chooses among qualified folders such as drawable-hdpi for the device.
            string dir = Path.Combine(Folder, folder);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                : null;
            if (file == null)
            {
                throw new FileNotFoundException("The app's package has no resource " + folder + "/" + name, Path.Combine(dir, name));
            }
            return file;
        }
    }

    /// <summary>
    /// The app's Properties/AndroidManifest.xml.
    /// </summary>
    static class Manifest
    {
        static XDocument document;

        static XDocument Document
        {
            get
            {
                if (document == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
                    if (!File.Exists(path))
                    {
                        throw new FileNotFoundException("The app's manifest is not beside the program.", path);
                    }
                    document = XDocument.Load(path);
                }
                return document;
            }
        }

        static string Package => (string)Document.Root.Attribute("package") ?? "";

        static IEnumerable<XElement> Activities => Document.Root.Elements("application").Elements("activity");

        static string FullName(XElement activity)
        {
            string name = (string)activity.Attribute(ResourceFiles.AndroidNs + "name") ?? "";
            // Only a leading dot is expanded with the package. Android also prefixes the package
            // to a name with no dot at all, which stays unchanged here.
            return name.StartsWith(".") ? Package + name : name;
        }

        /// <summary>
        /// The activity with the MAIN action and the LAUNCHER category.
        /// </summary>
        internal static string Launcher
        {
            get
            {
                var launcher = Activities.FirstOrDefault(a => a.Elements("intent-filter").Any(f =>
                    f.Elements("action").Any(x => (string)x.Attribute(ResourceFiles.AndroidNs + "name") == "android.intent.action.MAIN") &&
                    f.Elements("category").Any(x => (string)x.Attribute(ResourceFiles.AndroidNs + "name") == "android.intent.category.LAUNCHER")));
                if (launcher == null)
                {
                    throw new InvalidOperationException("The manifest names no launcher activity.");
                }
                return FullName(launcher);
            }
        }

        /// <summary>
        /// The manifest's entry for an activity class (Java names: the namespace in lower case).
        /// </summary>
        internal static XElement Entry(Type type)
        {
            return Activities.FirstOrDefault(a => string.Equals(FullName(a), type.FullName, StringComparison.OrdinalIgnoreCase));
        }

        internal static string Label(Type type)
        {
            var entry = Entry(type);
            string label = entry == null ? null : (string)entry.Attribute(ResourceFiles.AndroidNs + "label");
            return label ?? (string)Document.Root.Element("application")?.Attribute(ResourceFiles.AndroidNs + "label");
        }

        /// <summary>
        /// The activity class a manifest name stands for, among the program's assemblies.
        /// </summary>
        internal static Type ActivityType(string name)
        {
            Func<Assembly, Type> find = a =>
            {
                try
                {
                    return a.GetTypes().FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(Android.App.Activity).IsAssignableFrom(t));
                }
                catch (ReflectionTypeLoadException)
                {
                    return null;
                }
            };
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = find(assembly);
                if (type != null)
                {
                    return type;
                }
            }
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                var type = find(assembly);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("No activity class " + name + " is beside the program.");
        }
    }

    /// <summary>
    /// Builds a view tree from a layout of the app's Resources/layout.
    /// </summary>
    static class Inflater
    {
        internal static View Inflate(Context context, int layoutId)
        {
            string file = ResourceFiles.Find("layout", ResourceFiles.Name("Layout", layoutId));
            return Create(context, XDocument.Load(file).Root);
        }

        static View Create(Context context, XElement element)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView": view = new TextView(context); break;
                case "EditText": view = new EditText(context); break;
                case "Button": view = new Button(context); break;
                case "CheckBox": view = new CheckBox(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ImageButton": view = new ImageButton(context); break;
                case "Spinner": view = new Spinner(context); break;
                case "SeekBar": view = new SeekBar(context); break;
                case "FrameLayout": view = new FrameLayout(context); break;
                // Any other tag becomes a bare ViewGroup (when it has children or its name ends in
                // Layout) or a View. So a LinearLayout arranges nothing, and a tag naming no class
                // still inflates, where Android's inflater throws.
                default: view = element.HasElements || element.Name.LocalName.EndsWith("Layout") ? new ViewGroup(context) : new View(context); break;
            }
            string id = Attr(element, "id");
            if (id != null)
            {
                view.Id = ResourceFiles.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            switch (Attr(element, "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            view.Width = Pixels(Attr(element, "layout_width"));
            view.Height = Pixels(Attr(element, "layout_height"));
            if (view is TextView text)
            {
                // The attribute is taken as written. A reference such as @string/name stays
                // literal text here, where Android shows the string it names.
                text.Text = Attr(element, "text") ?? "";
                text.Hint = Attr(element, "hint");
            }
            if (view is CheckBox box)
            {
                box.Checked = Attr(element, "checked") == "true";
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Create(context, child));
                }
            }
            return view;
        }

        static string Attr(XElement element, string name)
        {
            return (string)element.Attribute(ResourceFiles.AndroidNs + name);
        }

        /// <summary>
        /// A fixed size in dp or px as pixels at the device's density; 0 for sizes the layout
        /// leaves to the parent or the content.
        /// </summary>
        static int Pixels(string size)
        {
            // Only the dp and px suffixes are read, so sp, dip, pt, in, mm and @dimen references
            // give 0 here, where Android converts them. The fraction is also cut rather than
            // rounded: 1dp at density 2.75 gives 2 here and 3 on Android.
            if (size == null)
            {
                return 0;
            }
            float value;
            if (size.EndsWith("dp") && float.TryParse(size.Substring(0, size.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return (int)(value * Phone.Resources.DisplayMetrics.Density);
            }
            if (size.EndsWith("px") && float.TryParse(size.Substring(0, size.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return (int)value;
            }
            return 0;
        }
    }
}
