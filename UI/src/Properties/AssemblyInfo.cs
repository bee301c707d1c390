using System.Windows;

// Generic.xaml in this assembly holds the default styles of its custom controls, such as
// TalvirioWindow.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
