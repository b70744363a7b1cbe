using System.Windows;

// Themes/Generic.xaml of this assembly holds IndicatorObject's default style.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
