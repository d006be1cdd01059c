using System.Reflection;
using System.Windows;

[assembly: AssemblyVersion("1.5.0.0")]
// The controls' default styles are in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
