using System.Windows;

// Control styles come from Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
