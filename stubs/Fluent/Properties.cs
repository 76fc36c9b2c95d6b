// Stand-in for Fluent.Ribbon: maps the XAML namespace urn:fluent-ribbon to these controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]
