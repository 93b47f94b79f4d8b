// Part of the stand-in device: the Forms application on the device's screen. It follows which
// page is shown (the main page, its navigation stack, modal pages), enables and sends
// Appearing/Disappearing to it, runs the renderers registered for its elements, and shows
// Forms alerts as dialogs.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Handheld
{
    /// <summary>
    /// Tracks the shown page by comparing the top modal page (or the main page) and its innermost
    /// current page with the last pair seen. It keeps each element's renderer in a weak table so
    /// that each renderer is made once. A renderer is made only for an element whose registered
    /// handler implements IElementRenderer, and no view is measured or drawn. The Xamarin.Forms
    /// Android platform instead gives any element without a registered renderer a default renderer.
    /// </summary>
    static class FormsScreen
    {
        static readonly ConditionalWeakTable<Element, object> renderers = new ConditionalWeakTable<Element, object>();
        static readonly ConditionalWeakTable<Page, object> watched = new ConditionalWeakTable<Page, object>();

        internal static FormsApplicationActivity Activity;
        internal static Application App;
        static Page shownRoot;
        static Page shownLeaf;

        internal static void Load(FormsApplicationActivity activity, Application app)
        {
            Activity = activity;
            App = app;
            app.SendStart();
        }

        internal static void Clear()
        {
            if (shownRoot != null)
            {
                shownRoot.SendDisappearing();
            }
            Activity = null;
            App = null;
            shownRoot = null;
            shownLeaf = null;
        }

        /// <summary>
        /// The page the user sees of the Forms application (null when it is not on the device).
        /// </summary>
        internal static Page Shown => shownLeaf;

        static Page Root()
        {
            if (App == null || App.MainPage == null || Activity == null || !Phone.Activities.Contains(Activity))
            {
                return null;
            }
            var modals = App.MainPage.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
        }

        static Page Leaf(Page root)
        {
            Page page = root;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        /// <summary>
        /// After each piece of work on the main thread: if another page is now shown, the old one
        /// disappears and the new one is enabled, rendered and appears.
        /// </summary>
        internal static void Refresh()
        {
            Page root = Root();
            Page leaf = root == null ? null : Leaf(root);
            if (root == shownRoot && leaf == shownLeaf)
            {
                return;
            }
            Page oldRoot = shownRoot;
            Page oldLeaf = shownLeaf;
            shownRoot = root;
            shownLeaf = leaf;
            if (root != oldRoot)
            {
                oldRoot?.SendDisappearing();
            }
            else
            {
                oldLeaf?.SendDisappearing();
            }
            if (root == null)
            {
                return;
            }
            for (Element e = leaf; e != null && !(e is Application); e = e.Parent)
            {
                if (e is Page page)
                {
                    page.IsPlatformEnabled = true;
                }
            }
            Render(leaf);
            if (!watched.TryGetValue(leaf, out _))
            {
                watched.Add(leaf, null);
                leaf.DescendantAdded += (s, a) => Render(a.Element);
            }
            if (root != oldRoot)
            {
                root.SendAppearing();
            }
            else
            {
                leaf.SendAppearing();
            }
        }

        /// <summary>
        /// Runs the registered renderer of the element and of each element in it, once each.
        /// </summary>
        static void Render(Element element)
        {
            foreach (var e in new[] { element }.Concat(element.Descendants()))
            {
                if (!(e is VisualElement visual) || renderers.TryGetValue(e, out _))
                {
                    continue;
                }
                Type type = Registrar.Registered.GetHandlerTypeForObject(e);
                if (type == null || !typeof(IElementRenderer).IsAssignableFrom(type))
                {
                    continue;
                }
                var renderer = (IElementRenderer)Activator.CreateInstance(type);
                renderers.Add(e, renderer);
                visual.IsPlatformEnabled = true;
                renderer.SetElement(visual);
            }
        }

        internal static Android.Views.View NativeViewOf(Element element)
        {
            object renderer;
            return renderers.TryGetValue(element, out renderer) ? ((IElementRenderer)renderer).NativeView : null;
        }

        /// <summary>
        /// A Forms alert on the device's screen: Accept answers true, Cancel false.
        /// </summary>
        internal static void ShowAlert(Page page, AlertArguments alert)
        {
            var buttons = new List<string>();
            if (alert.Accept != null)
            {
                buttons.Add(alert.Accept);
            }
            if (alert.Cancel != null)
            {
                buttons.Add(alert.Cancel);
            }
            Phone.ShowDialog(new ScreenDialog(true, alert.Title, alert.Message, buttons, page,
                pressed => alert.SetResult(alert.Accept != null && pressed == alert.Accept),
                () => alert.SetResult(false)));
        }

        /// <summary>
        /// The Back key for the Forms pages: the shown root page (a modal one or the main page)
        /// handles it, popping its navigation stack or itself when it can.
        /// </summary>
        internal static bool SendBackButtonPressed()
        {
            Page root = Root();
            return root != null && root.SendBackButtonPressed();
        }

        /// <summary>
        /// The x:Name of each element the page's XAML names, from the fields XamlG generated.
        /// </summary>
        internal static Dictionary<Element, string> Names(Page page)
        {
            var names = new Dictionary<Element, string>();
            for (Type t = page.GetType(); t != null && t != typeof(Page); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var generated = field.GetCustomAttribute<GeneratedCodeAttribute>();
                    if (generated != null && field.GetValue(page) is Element e && !names.ContainsKey(e))
                    {
                        names[e] = field.Name;
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// An element of the shown page: by x:Name, else the first one showing the text.
        /// </summary>
        internal static Element Find(string nameOrText)
        {
            Page page = Shown;
            if (page == null)
            {
                return null;
            }
            if (NameScope.GetNameScope(page)?.FindByName(nameOrText) is Element named)
            {
                return named;
            }
            return page.Descendants().FirstOrDefault(e => TextOf(e) == nameOrText);
        }

        internal static string TextOf(Element e)
        {
            switch (e)
            {
                case Label label: return label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                case Button button: return button.Text;
                case Entry entry: return entry.Text;
                case Editor editor: return editor.Text;
                case SearchBar search: return search.Text;
                default: return null;
            }
        }

        /// <summary>
        /// What a list row shows: a text cell's text and detail, a view cell's texts.
        /// </summary>
        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return "\"" + textCell.Text + "\"" + (textCell.Detail != null ? " \"" + textCell.Detail + "\"" : "");
                case ViewCell viewCell:
                    return string.Join(" ", new[] { viewCell.View }.Concat(viewCell.View.Descendants())
                        .Select(TextOf).Where(t => t != null).Select(t => "\"" + t + "\""));
                default:
                    return cell.BindingContext?.ToString();
            }
        }

        internal static bool IsVisible(Element e)
        {
            for (; e != null; e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The shown page as text: its type, title and toolbar, then its elements, one a line.
        /// </summary>
        internal static void Dump(StringBuilder text)
        {
            Page page = Shown;
            if (page == null)
            {
                return;
            }
            text.AppendLine("Page " + page.GetType().FullName + " \"" + page.Title + "\"");
            foreach (var item in page.ToolbarItems)
            {
                text.AppendLine("  ToolbarItem \"" + (item.Text ?? "") + "\"" + (item.IconImageSource is FileImageSource icon ? " icon " + icon.File : ""));
            }
            var names = Names(page);
            foreach (var child in ((IElementController)page).LogicalChildren)
            {
                Dump(text, child, names, 1);
            }
        }

        static void Dump(StringBuilder text, Element e, Dictionary<Element, string> names, int depth)
        {
            string name;
            names.TryGetValue(e, out name);
            string line = null;
            string value = TextOf(e);
            switch (e)
            {
                case Label _:
                case Button _:
                    line = "\"" + value + "\"";
                    break;
                case Entry entry:
                    line = "\"" + value + "\"" + (entry.Placeholder != null ? " placeholder \"" + entry.Placeholder + "\"" : "");
                    break;
                case Editor _:
                case SearchBar _:
                    line = "\"" + value + "\"";
                    break;
                case Image image:
                    line = image.Source is FileImageSource file ? file.File : image.Source?.ToString() ?? "(no source)";
                    break;
                case Switch toggle:
                    line = toggle.IsToggled ? "on" : "off";
                    break;
                case DatePicker date:
                    line = date.Date.ToString("yyyy-MM-dd");
                    break;
                case Picker picker:
                    line = "\"" + picker.SelectedItem + "\"";
                    break;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    line = cells.Count + " items";
                    for (int i = 0; i < cells.Count; i++)
                    {
                        line += "\n" + new string(' ', 2 * depth + 2) + i + ": " + CellText(cells[i]);
                    }
                    break;
            }
            bool tappable = e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            if (line != null || name != null || tappable)
            {
                text.Append(new string(' ', 2 * depth)).Append(e.GetType().Name);
                if (name != null)
                {
                    text.Append(" ").Append(name);
                }
                if (line != null)
                {
                    text.Append(" ").Append(line);
                }
                if (tappable)
                {
                    text.Append(" (tap)");
                }
                if (e is VisualElement visual && !visual.IsVisible)
                {
                    text.Append(" (hidden)");
                }
                text.AppendLine();
                depth++;
            }
            if (e is ListView)
            {
                return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren)
            {
                Dump(text, child, names, depth);
            }
        }
    }
}
