// Start: does the host's part and no more. It launches the app's MainLauncher activity through the
// Android stand-in, prints the screen that shows (the page, its title, and the text, placeholder or
// title of each view on it), then exits.
using System;
using System.Linq;
using System.Text;
using Android.App;
using Xamarin.Forms;

using (Launcher launcher = Launcher.Start(typeof(ObsaLor.App).Assembly))
{
    Console.OutputEncoding = Encoding.UTF8;
    Console.Write(launcher.Run(() => Describe(launcher.CurrentPage, "")));
}

static string Describe(Element element, string indent)
{
    string line;
    switch (element)
    {
        case Page page: line = page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""); break;
        case Label label: line = "Label: " + label.Text; break;
        case Entry entry: line = "Entry: " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text); break;
        case Button button: line = "Button: " + button.Text; break;
        case Picker picker: line = "Picker \"" + picker.Title + "\": " + picker.SelectedItem; break;
        case Switch toggle: line = "Switch: " + (toggle.IsToggled ? "on" : "off"); break;
        case SearchBar search: line = "SearchBar: " + search.Text; break;
        default: line = null; break;
    }
    var text = new StringBuilder();
    if (line != null)
        text.AppendLine(indent + line);
    foreach (Element child in ((IElementController)element).LogicalChildren)
        text.Append(Describe(child, line == null ? indent : indent + "  "));
    return text.ToString();
}
